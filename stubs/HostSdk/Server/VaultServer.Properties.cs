// Stand-in for the PDM server's property model: definitions, values, categories, content sources and mappings.
// Seeding: AddPropertyDefinition (user definitions, system name "UDP_<id>" unless given; the system ones below come
// with every server), SetPropertyValue (values per entity class + entity id, the iteration id for files and items;
// areas that create entities store their system values, e.g. "Name", here too), AddCategory (with its user property ids), ContentSourceProviders,
// AddMapping (a definition's content-source mapping), ContentSourceIdsByExtension (file extension -> provider id).
using System.Collections.Generic;
using System.Linq;
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;
using PropType = Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties.PropertyDefinition.PropertyDataType;
using N = Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties.PropertyDefinitionDictionary.PropertySystemNames;

namespace Autodesk.Connectivity.WebServicesTools
{
    public partial class VaultServer
    {
        public static readonly string[] EntityClassIds = { "FILE", "FLDR", "ITEM", "CO", "CUSTENT" };

        public List<PropertyDefinition> PropertyDefinitions { get; } = new List<PropertyDefinition>();
        public Dictionary<(string EntityClassId, long EntityId), Dictionary<long, object>> PropertyValues { get; } = new Dictionary<(string, long), Dictionary<long, object>>();
        public List<EntityCategory> Categories { get; } = new List<EntityCategory>();
        /// <summary>Category id -> behaviour name -> ids (UserDefinedProperty: property definition ids).</summary>
        public Dictionary<long, Dictionary<string, List<long>>> CategoryBehaviors { get; } = new Dictionary<long, Dictionary<string, List<long>>>();
        public List<ContentSourceProvider> ContentSourceProviders { get; } = new List<ContentSourceProvider>();
        public Dictionary<string, long> ContentSourceIdsByExtension { get; } = new Dictionary<string, long>(System.StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Only these system definitions are created in this stub; a real server defines many more,
        /// such as creation and modification dates.
        /// </summary>
        void AddSystemPropertyDefinitions()
        {
            AddPropertyDefinition(PropertyDefinitionNames.Name, PropType.String, new[] { "FILE", "FLDR", "CUSTENT" }, null, true);
            AddPropertyDefinition("Category Name", PropType.String, EntityClassIds, null, true, N.Category);
            foreach (string name in new[] { N.ItemMasterNumber, N.ItemMasterTitle, N.ItemDescription, N.ItemCreationMode, N.ItemRevision, N.ItemUnitsOfMeasure, N.Class, SystemPropertyDefinitionIds.MapFileNumbering })
                AddPropertyDefinition(name, PropType.String, new[] { "ITEM" }, null, true);
        }

        public PropertyDefinition AddPropertyDefinition(string displayName, PropType dataType, string[] entityClassIds, object defaultValue = null, bool isSystem = false, string systemName = null)
        {
            long id = NewId();
            var def = new PropertyDefinition { Id = id, DisplayName = displayName, SystemName = systemName ?? (isSystem ? displayName : "UDP_" + id), DataType = dataType, DefaultValue = defaultValue, IsSystem = isSystem };
            def.EntityClassIds.AddRange(entityClassIds);
            PropertyDefinitions.Add(def);
            return def;
        }

        public void SetPropertyValue(string entityClassId, long entityId, long propDefId, object value)
        {
            if (!PropertyValues.TryGetValue((entityClassId, entityId), out var values)) PropertyValues[(entityClassId, entityId)] = values = new Dictionary<long, object>();
            values[propDefId] = value;
        }

        internal object GetPropertyValue(string entityClassId, long entityId, long propDefId) =>
            PropertyValues.TryGetValue((entityClassId, entityId), out var values) && values.TryGetValue(propDefId, out object value) ? value : null;

        public EntityCategory AddCategory(string entityClassId, string name, bool isDefault = false, params long[] userPropDefIds)
        {
            var cat = new EntityCategory { ID = NewId(), Name = name, IsDefault = isDefault, AssociatedEntityClass = new EntityClass(entityClassId) };
            Categories.Add(cat);
            // Only the UserDefinedProperty behaviour is recorded here; a real server's categories
            // also carry behaviours such as lifecycle and revision scheme.
            CategoryBehaviors[cat.ID] = new Dictionary<string, List<long>> { ["UserDefinedProperty"] = userPropDefIds.ToList() };
            return cat;
        }

        public ContentSourceProvider AddContentSourceProvider(string systemName)
        {
            var provider = new ContentSourceProvider { Id = NewId(), SystemName = systemName };
            ContentSourceProviders.Add(provider);
            return provider;
        }

        /// <summary>Maps a definition of an entity class to a provider's property (moniker).</summary>
        public ContentSourcePropertyMapping AddMapping(PropertyDefinition propDef, string entityClassId, ContentSourceProvider provider, string moniker, MappingDirection direction, int priority = 0)
        {
            var mapping = new ContentSourcePropertyMapping
            {
                EntityClassId = entityClassId, MappingDirection = direction, ReadPriority = priority, WritePriority = priority,
                ContentPropertyDefinition = new ContentSourcePropertyDefinition { Provider = provider, Moniker = moniker },
            };
            propDef.Mappings.List.Add(mapping);
            return mapping;
        }

        internal PropertyDefinition FindPropertyDefinition(long id) => PropertyDefinitions.FirstOrDefault(p => p.Id == id) ?? throw Error("No property definition with id " + id + ".");

        internal static PropDef ToPropDef(PropertyDefinition def) => new PropDef
        {
            Id = def.Id, IsSys = def.IsSystem, Typ = (WebServices.DataType)(int)def.DataType,
            EntClassAssocArray = def.EntityClassIds.Select(c => new EntClassAssoc { EntClassId = c, MapDirection = Direction(def.Mappings.List.Where(m => m.EntityClassId == c)) }).ToArray(),
        };

        internal static AllowedMappingDirection Direction(IEnumerable<ContentSourcePropertyMapping> mappings) =>
            mappings.Any(m => m.IsWriteMapping) ? (mappings.Any(m => !m.IsWriteMapping) ? AllowedMappingDirection.ReadAndWrite : AllowedMappingDirection.Write) : AllowedMappingDirection.Read;
    }
}
