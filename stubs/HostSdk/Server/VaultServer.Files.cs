// Stand-in for the PDM server's file store: file versions, their contents and associations.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;

namespace Autodesk.Connectivity.WebServicesTools
{
    /// <summary>What a file version or an upload holds: bytes, component properties by moniker, BOM.</summary>
    public class FileContent
    {
        public byte[] Bytes { get; set; } = new byte[0];
        public Dictionary<string, object> ComponentProperties { get; set; } = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        public BOM Bom { get; set; }

        internal FileContent Copy() => new FileContent { Bytes = Bytes, ComponentProperties = new Dictionary<string, object>(ComponentProperties, StringComparer.OrdinalIgnoreCase), Bom = Bom };
    }

    public partial class VaultServer
    {
        /// <summary>Every version of every file; the versions of one file share MasterId.</summary>
        public List<File> Files { get; } = new List<File>();
        /// <summary>Contents by file version id, and uploads by the id in their ticket.</summary>
        public Dictionary<long, FileContent> FileContents { get; } = new Dictionary<long, FileContent>();
        /// <summary>The child associations of each file version, by its id.</summary>
        public Dictionary<long, FileAssocParam[]> FileAssociations { get; } = new Dictionary<long, FileAssocParam[]>();
        public bool UniqueFileNameRequired { get; set; }
        public long MaximumPartSize { get; set; } = 4 * 1024 * 1024;
        /// <summary>Entity classes hidden from the logged-in user: their component properties come with negative ids.</summary>
        public List<string> CloakedEntityClasses { get; } = new List<string>();
        /// <summary>The access-control list of each entity that has one, by entity id.</summary>
        public Dictionary<long, ACL> EntityACLs { get; } = new Dictionary<long, ACL>();

        internal static byte[] Ticket(long id) => BitConverter.GetBytes(id);

        /// <summary>Keeps an upload or a copy under a new id; returns its ticket.</summary>
        internal byte[] StoreContent(FileContent content)
        {
            long id = NewId();
            FileContents[id] = content;
            return Ticket(id);
        }
        internal FileContent Content(byte[] ticket) => FileContents.TryGetValue(BitConverter.ToInt64(ticket, 0), out var c) ? c : throw Error("Unknown file ticket.");

        internal File FileById(long id) => Files.FirstOrDefault(f => f.Id == id) ?? throw Error("No file with id " + id + ".");

        internal File LatestFile(long masterId) => Files.Where(f => f.MasterId == masterId).OrderByDescending(f => f.VerNum).FirstOrDefault()
            ?? throw Error("No file with master id " + masterId + ".");

        internal string FilePath(File file) => Folders.First(f => f.Id == file.FolderId).FullName + "/" + file.Name;

        /// <summary>Stores a new version (the first when prev is null) with the given content and associations. It keeps the
        /// previous version's property values (a new file takes the default category); properties mapped to read from the content take its component values.</summary>
        internal File AddVersion(File prev, long folderId, string name, DateTime lastWrite, FileClassification cls, bool hidden, FileContent content, FileAssocParam[] assocs)
        {
            var file = new File
            {
                Id = NewId(), Name = name, FolderId = folderId, VerNum = (prev?.VerNum ?? 0) + 1, CreateDate = DateTime.Now,
                CreateUserName = LoggedInUserName, ModDate = lastWrite, FileClass = cls, Hidden = hidden, Cat = prev == null ? DefaultCat("FILE") : prev.Cat,
            };
            file.MasterId = prev?.MasterId ?? file.Id;
            file.VerName = file.VerNum.ToString();
            Files.Add(file);
            FileContents[file.Id] = content;
            FileAssociations[file.Id] = assocs ?? new FileAssocParam[0];
            if (prev != null && PropertyValues.TryGetValue(("FILE", prev.Id), out var values))
                PropertyValues[("FILE", file.Id)] = new Dictionary<long, object>(values);
            StoreSystemValues("FILE", file.Id, name, file.Cat);
            foreach (var (def, map) in Mappings(file.Id).Where(m => m.Map.MappingDirection == MappingDirection.Read && m.Map.EntityClassId == "FILE"))
                if (content.ComponentProperties.TryGetValue(map.ContentPropertyDefinition.Moniker, out object v)) SetPropertyValue("FILE", file.Id, def.Id, v);
            return file;
        }

        internal CatInfo DefaultCat(string classId) => Categories.Where(c => c.IsDefault && c.AssociatedEntityClass.ServerId == classId)
            .Select(CatInfoOf).FirstOrDefault();

        /// <summary>The category as the data classes carry it.</summary>
        internal static CatInfo CatInfoOf(Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.EntityCategory cat) => new CatInfo { CatId = cat.ID, CatName = cat.Name };

        /// <summary>The system values "Name" and the category name of a new entity.</summary>
        internal void StoreSystemValues(string classId, long id, string name, CatInfo cat)
        {
            SetPropertyValue(classId, id, PropertyDefinitions.First(p => p.IsSystem && p.SystemName == PropertyDefinitionNames.Name).Id, name);
            if (cat != null) SetPropertyValue(classId, id, PropertyDefinitions.First(p => p.IsSystem && p.SystemName == PropertyDefinitionDictionary.PropertySystemNames.Category).Id, cat.CatName);
        }

        /// <summary>The content-source provider id of a file version by its extension (0 if none).</summary>
        internal long ContentSourceId(long fileId) => ContentSourceIdsByExtension.TryGetValue(System.IO.Path.GetExtension(FileById(fileId).Name), out long cs) ? cs : 0;

        /// <summary>The mappings (any entity class) on the content source of a file version.</summary>
        internal IEnumerable<(PropertyDefinition Def, ContentSourcePropertyMapping Map)> Mappings(long fileId)
        {
            long cs = ContentSourceId(fileId);
            return PropertyDefinitions.SelectMany(d => d.Mappings.List.Where(m => cs != 0 && m.ContentPropertyDefinition.Provider.Id == cs).Select(m => (d, m)));
        }

        internal bool IsUsed(File file) => FileAssociations.Values.Any(a => a.Any(p => p.CldFileId == file.Id));

        internal void RemoveVersion(File file)
        {
            Files.Remove(file);
            FileContents.Remove(file.Id);
            FileAssociations.Remove(file.Id);
        }
    }
}
