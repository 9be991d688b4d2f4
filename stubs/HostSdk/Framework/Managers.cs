// Stand-in for the SDK framework's file, property, category and configuration managers of a Connection.
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Currency;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Settings;
using Autodesk.DataManagement.Client.Framework.Vault.Results;
using Autodesk.DataManagement.Client.Framework.Vault.Settings;
using Folder = Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.Folder;

namespace Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections
{
    public class FileManager
    {
        public FileIteration AddFile(Folder parent, string fileName, string comment, DateTime lastWrite, IEnumerable<FileAssocParam> associations, BOM bom, FileClassification classification, bool hidden, Stream stream) => throw Areas.Files;
        public AcquireFilesResults AcquireFiles(AcquireFilesSettings settings) => throw Areas.Files;
        public FileIteration CheckinFile(FileIteration file, string comment, bool keepCheckedOut, IEnumerable<FileAssocParam> associations, BOM bom, bool copyBom, string newFileName, FileClassification classification, bool hidden, FilePathAbsolute filePath) => throw Areas.Files;
        public IDictionary<long, FileIteration> GetFilesByIterationIds(IEnumerable<long> iterationIds) => throw Areas.Files;
    }

    public class PropertyManager
    {
        public PropertyDefinition GetPropertyDefinitionBySystemName(string systemName) => throw Areas.Properties;
        public PropertyDefinition GetPropertyDefinitionById(long id) => throw Areas.Properties;
        public PropertyDefinitionDictionary GetPropertyDefinitions(string entityClassId, EntityCategory category, PropertyDefinitionFilter filter) => throw Areas.Properties;
        public PropertyValues GetPropertyValues(IEnumerable<IEntity> entities, IEnumerable<PropertyDefinition> propertyDefinitions, PropertyValueSettings settings) => throw Areas.Properties;
        public object GetPropertyValue(IEntity entity, PropertyDefinition propertyDefinition, PropertyValueSettings settings) => throw Areas.Properties;
    }

    public class CategoryManager
    {
        public EntityCategory FindCategory(long id) => throw Areas.Properties;
        public EntityCategoryList GetAvailableCategories(string entityClassId) => throw Areas.Properties;
    }

    public class ConfigurationManager
    {
        public ContentSourceProvider GetContentSourceProvider(long id) => throw Areas.Properties;
        public ContentSourceProvider[] GetContentSourceProviders() => throw Areas.Properties;
    }
}
