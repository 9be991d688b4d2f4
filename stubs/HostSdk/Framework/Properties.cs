// Stand-in for the SDK framework's property definitions, their mappings and property values.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Connectivity.WebServices;

namespace Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties
{
    [System.Flags]
    public enum PropertyDefinitionFilter { IncludeSystem = 1, IncludeUserDefined = 2, IncludeContentSource = 4, IncludeAll = 7 }

    public enum MappingDirection { Read, Write }

    public class PropertyDefinition
    {
        public enum PropertyDataType { String, Numeric, Boolean, Bool = Boolean, DateTime, Date = DateTime }

        public class EnumeratedValue
        {
            public EnumeratedValue(object value) { Value = value; }
            public object Value { get; }
        }

        public long Id { get; internal set; }
        public string SystemName { get; internal set; }
        public string DisplayName { get; internal set; }
        public bool IsSystem { get; internal set; }
        public PropertyDataType DataType { get; internal set; }
        public object DefaultValue { get; internal set; }
        public List<EnumeratedValue> ValueList { get; } = new List<EnumeratedValue>();
        public bool HasListValues => ValueList.Count > 0;
        public PropertyMappings Mappings { get; } = new PropertyMappings();
        internal List<string> EntityClassIds { get; } = new List<string>();

        public override bool Equals(object obj) => obj is PropertyDefinition p && p.Id == Id;
        public override int GetHashCode() => Id.GetHashCode();
        public override string ToString() => DisplayName;
    }

    /// <summary>Property definitions keyed by system name.</summary>
    public class PropertyDefinitionDictionary : Dictionary<string, PropertyDefinition>
    {
        public static class PropertySystemNames
        {
            public const string ItemMasterNumber = "Number";
            public const string ItemMasterTitle = "Title";
            public const string ItemDescription = "Description";
            public const string ItemCreationMode = "CreationMode";
            public const string Category = "CategoryName";
            public const string ItemRevision = "RevisionNumber";
            public const string ItemUnitsOfMeasure = "Units";
            public const string Class = "ClassName";
        }
    }

    public static class PropertyDefinitionNames { public const string Name = "Name"; }

    public static class SystemPropertyDefinitionIds { public const string MapFileNumbering = "MapFileNumbering"; }

    public class PropertyMappings
    {
        internal List<ContentSourcePropertyMapping> List { get; } = new List<ContentSourcePropertyMapping>();
        public bool HasMappings => List.Count > 0;
        public IEnumerable<ContentSourcePropertyMapping> GetContentSourcePropertyMappings(string entityClassId, string contentSourceSystemName) =>
            List.Where(m => m.EntityClassId == entityClassId && m.ContentPropertyDefinition.Provider.SystemName == contentSourceSystemName).ToList();
    }

    public class ContentSourcePropertyDefinition
    {
        public ContentSourceProvider Provider { get; internal set; }
        public string Moniker { get; internal set; }
    }

    public class ContentSourcePropertyMapping
    {
        public string EntityClassId { get; internal set; }
        public ContentSourcePropertyDefinition ContentPropertyDefinition { get; internal set; }
        public MappingDirection MappingDirection { get; internal set; }
        public int ReadPriority { get; internal set; }
        public int WritePriority { get; internal set; }
        public bool IsWriteMapping => MappingDirection == MappingDirection.Write;
    }

    public class PropertyValue
    {
        public PropertyValue(object value) { Value = value; }
        public object Value { get; }
    }

    public class PropertyValues
    {
        internal Dictionary<(string, long), Dictionary<PropertyDefinition, PropertyValue>> Values { get; } = new Dictionary<(string, long), Dictionary<PropertyDefinition, PropertyValue>>();
        public Dictionary<PropertyDefinition, PropertyValue> GetValues(Entities.IEntity entity) => Values[(entity.EntityClass.ServerId, entity.EntityIterationId)];
    }
}
