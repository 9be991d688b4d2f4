// Stand-in for the SDK framework's file, property, category and configuration managers of a Connection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Connectivity.WebServicesTools;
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
        readonly Connection _connection;
        internal FileManager(Connection connection) { _connection = connection; }

        DocumentService Docs => _connection.WebServiceManager.DocumentService;
        ByteArray Upload(Stream stream) => new ByteArray { Bytes = _connection.WebServiceManager.FilestoreService.UploadFilePart(stream) };

        public FileIteration AddFile(Folder parent, string fileName, string comment, DateTime lastWrite, IEnumerable<FileAssocParam> associations, BOM bom, FileClassification classification, bool hidden, Stream stream)
            => new FileIteration(_connection, Docs.AddUploadedFile(parent.Id, fileName, comment, lastWrite, associations?.ToArray(), bom, classification, hidden, Upload(stream)));

        /// <summary>Checks out each file to acquire with the check-out option.</summary>
        public AcquireFilesResults AcquireFiles(AcquireFilesSettings settings)
        {
            // This stub checks out every listed file and never downloads, whatever the settings
            // ask. The SDK's AcquireFiles downloads, checks out or does both, as the settings'
            // options request.
            var results = new AcquireFilesResults();
            foreach (var f in settings.Files)
                results.FileResults.Add(new FileAcquisitionResult { NewFileIteration = new FileIteration(_connection, Docs.CheckoutFile(f.EntityIterationId, CheckoutFileOptions.Master, Environment.MachineName, "", "", out _)) });
            return results;
        }

        /// <summary>Checks in the local file at filePath as the file's new version.</summary>
        public FileIteration CheckinFile(FileIteration file, string comment, bool keepCheckedOut, IEnumerable<FileAssocParam> associations, BOM bom, bool copyBom, string newFileName, FileClassification classification, bool hidden, FilePathAbsolute filePath)
        {
            using (var stream = System.IO.File.OpenRead(filePath.FullPath))
                return new FileIteration(_connection, Docs.CheckinUploadedFile(file.EntityMasterId, comment, keepCheckedOut, System.IO.File.GetLastWriteTime(filePath.FullPath), associations?.ToArray(), bom, copyBom, newFileName, classification, hidden, Upload(stream)));
        }

        /// <summary>The iterations found; unknown ids are left out.</summary>
        public IDictionary<long, FileIteration> GetFilesByIterationIds(IEnumerable<long> iterationIds)
            => _connection.WebServiceManager.StandInServer.Files.Where(f => iterationIds.Contains(f.Id)).ToDictionary(f => f.Id, f => new FileIteration(_connection, f));
    }

    public class PropertyManager
    {
        readonly Connection _connection;
        internal PropertyManager(Connection connection) { _connection = connection; }
        VaultServer Server => _connection.WebServiceManager.StandInServer;

        public PropertyDefinition GetPropertyDefinitionBySystemName(string systemName) =>
            Server.PropertyDefinitions.FirstOrDefault(p => p.SystemName == systemName) ?? throw VaultServer.Error("No property definition with system name " + systemName + ".");

        public PropertyDefinition GetPropertyDefinitionById(long id) => Server.FindPropertyDefinition(id);

        /// <summary>The definitions of a class (all classes for null) that the filter lets through, by system name.</summary>
        public PropertyDefinitionDictionary GetPropertyDefinitions(string entityClassId, EntityCategory category, PropertyDefinitionFilter filter)
        {
            var result = new PropertyDefinitionDictionary();
            foreach (var def in Server.PropertyDefinitions.Where(p => (entityClassId == null || p.EntityClassIds.Contains(entityClassId))
                && filter.HasFlag(p.IsSystem ? PropertyDefinitionFilter.IncludeSystem : PropertyDefinitionFilter.IncludeUserDefined)))
                result.Add(def.SystemName, def);
            return result;
        }

        public PropertyValues GetPropertyValues(IEnumerable<IEntity> entities, IEnumerable<PropertyDefinition> propertyDefinitions, PropertyValueSettings settings)
        {
            var result = new PropertyValues();
            foreach (IEntity entity in entities)
                result.Values[(entity.EntityClass.ServerId, entity.EntityIterationId)] = propertyDefinitions.ToDictionary(p => p, p => new PropertyValue(GetPropertyValue(entity, p, settings)));
            return result;
        }

        public object GetPropertyValue(IEntity entity, PropertyDefinition propertyDefinition, PropertyValueSettings settings) =>
            Server.GetPropertyValue(entity.EntityClass.ServerId, entity.EntityIterationId, propertyDefinition.Id);
    }

    public class CategoryManager
    {
        readonly Connection _connection;
        internal CategoryManager(Connection connection) { _connection = connection; }

        public EntityCategory FindCategory(long id) => _connection.WebServiceManager.StandInServer.Categories.FirstOrDefault(c => c.ID == id);

        public EntityCategoryList GetAvailableCategories(string entityClassId)
        {
            var result = new EntityCategoryList();
            result.AddRange(_connection.WebServiceManager.StandInServer.Categories.Where(c => c.AssociatedEntityClass.ServerId == entityClassId));
            return result;
        }
    }

    public class ConfigurationManager
    {
        readonly Connection _connection;
        internal ConfigurationManager(Connection connection) { _connection = connection; }

        public ContentSourceProvider GetContentSourceProvider(long id) => GetContentSourceProviders().FirstOrDefault(p => p.Id == id);
        public ContentSourceProvider[] GetContentSourceProviders() => _connection.WebServiceManager.StandInServer.ContentSourceProviders.ToArray();
    }
}
