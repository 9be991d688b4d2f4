// Stand-in for the PDM server's file store: file versions, their contents and associations.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Connectivity.WebServices;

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

        internal static byte[] Ticket(long id) => BitConverter.GetBytes(id);
        internal FileContent Content(byte[] ticket) => FileContents.TryGetValue(BitConverter.ToInt64(ticket, 0), out var c) ? c : throw Error("Unknown file ticket.");

        internal File FileById(long id) => Files.FirstOrDefault(f => f.Id == id) ?? throw Error("No file with id " + id + ".");

        internal File LatestFile(long masterId) => Files.Where(f => f.MasterId == masterId).OrderByDescending(f => f.VerNum).FirstOrDefault()
            ?? throw Error("No file with master id " + masterId + ".");

        internal string FilePath(File file) => Folders.First(f => f.Id == file.FolderId).FullName + "/" + file.Name;

        /// <summary>Stores a new version (the first when prev is null) with the given content and associations.</summary>
        internal File AddVersion(File prev, long folderId, string name, DateTime lastWrite, FileClassification cls, bool hidden, FileContent content, FileAssocParam[] assocs)
        {
            var file = new File
            {
                Id = NewId(), Name = name, FolderId = folderId, VerNum = (prev?.VerNum ?? 0) + 1, CreateDate = DateTime.Now,
                CreateUserName = LoggedInUserName, ModDate = lastWrite, FileClass = cls, Hidden = hidden, Cat = prev?.Cat,
            };
            file.MasterId = prev?.MasterId ?? file.Id;
            file.VerName = file.VerNum.ToString();
            Files.Add(file);
            FileContents[file.Id] = content;
            FileAssociations[file.Id] = assocs ?? new FileAssocParam[0];
            return file;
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
