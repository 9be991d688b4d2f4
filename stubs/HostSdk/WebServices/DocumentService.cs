// Stand-in for the SDK's DocumentService: folders and files of the in-memory server.
using System;
using System.Linq;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class DocumentService
    {
        readonly VaultServer _server;
        internal DocumentService(VaultServer server) { _server = server; }

        public string Url => _server.Url(nameof(DocumentService));

        public Folder GetFolderRoot()
        {
            _server.Check();
            return _server.Folders.First(f => f.ParId == -1);
        }

        public Folder GetFolderByPath(string path)
        {
            _server.Check();
            string p = path?.TrimEnd('/');
            return _server.Folders.FirstOrDefault(f => string.Equals(f.FullName, p, StringComparison.OrdinalIgnoreCase))
                ?? throw VaultServer.Error("The folder " + path + " does not exist.");
        }

        public Folder AddFolder(string name, long parentId, bool isLib)
        {
            _server.Check();
            Folder parent = GetFoldersByIds(new[] { parentId })[0];
            string fullName = parent.FullName + "/" + name;
            if (_server.Folders.Any(f => string.Equals(f.FullName, fullName, StringComparison.OrdinalIgnoreCase)))
                throw VaultServer.Error("The folder " + fullName + " already exists.");
            var folder = new Folder
            {
                Id = _server.NewId(), Name = name, FullName = fullName, ParId = parentId, IsLib = isLib,
                CreateDate = DateTime.Now, CreateUserId = _server.LoggedInUserId, CreateUserName = _server.LoggedInUserName,
            };
            _server.Folders.Add(folder);
            parent.NumClds++;
            return folder;
        }

        public Folder[] GetFoldersByParentId(long parentId, bool recurse)
        {
            _server.Check();
            var children = _server.Folders.Where(f => f.ParId == parentId).ToArray();
            return recurse ? children.SelectMany(c => new[] { c }.Concat(GetFoldersByParentId(c.Id, true))).ToArray() : children;
        }

        public Folder[] GetFoldersByIds(long[] folderIds)
        {
            _server.Check();
            return folderIds.Select(id => _server.Folders.FirstOrDefault(f => f.Id == id)
                ?? throw VaultServer.Error("No folder with id " + id + ".")).ToArray();
        }

        public File[] GetFilesByIds(long[] fileIds) => throw VaultServer.Later("files");
        public FileArray[] GetFilesByMasterIds(long[] fileMasterIds) => throw VaultServer.Later("files");
        public File[] GetLatestFilesByIds(long[] fileIds) => throw VaultServer.Later("files");
        public File[] GetLatestFilesByMasterIds(long[] fileMasterIds) => throw VaultServer.Later("files");
        public File[] FindLatestFilesByPaths(string[] filePaths) => throw VaultServer.Later("files");
        public File[] FindFilesBySearchConditions(SrchCond[] conditions, SrchSort[] sortConditions, long[] folderIds, bool recurseFolders, bool latestOnly, ref string bookmark, out SrchStatus searchStatus) => throw VaultServer.Later("files");
        public FileFolder[] FindFileFoldersBySearchConditions(SrchCond[] conditions, SrchSort[] sortConditions, long[] folderIds, bool recurseFolders, bool latestOnly, ref string bookmark, out SrchStatus searchStatus) => throw VaultServer.Later("files");
        public Folder[] GetFoldersByFileMasterId(long fileMasterId) => throw VaultServer.Later("files");
        public bool GetUniqueFileNameRequired() => throw VaultServer.Later("files");
        public ByteArray[] GetDownloadTicketsByFileIds(long[] fileIds) => throw VaultServer.Later("files");
        public File AddUploadedFile(long folderId, string fileName, string comment, DateTime lastWrite, FileAssocParam[] associations, BOM bom, FileClassification fileClassification, bool hidden, ByteArray uploadTicket) => throw VaultServer.Later("files");
        public File CheckoutFile(long fileId, CheckoutFileOptions option, string machineName, string localPath, string comment, out ByteArray downloadTicket) => throw VaultServer.Later("files");
        public File UndoCheckoutFile(long fileMasterId, out ByteArray downloadTicket) => throw VaultServer.Later("files");
        public File CheckinUploadedFile(long fileMasterId, string comment, bool keepCheckedOut, DateTime lastWrite, FileAssocParam[] associations, BOM bom, bool copyBom, string newFileName, FileClassification fileClassification, bool hidden, ByteArray uploadTicket) => throw VaultServer.Later("files");
        public void DeleteFileVersions(long[] fileIds) => throw VaultServer.Later("files");
        public void DeleteFileVersionsUnconditional(long[] fileIds) => throw VaultServer.Later("files");
        public void DeleteFilesFromFolder(long[] fileMasterIds, long folderId) => throw VaultServer.Later("files");
        public void DeleteFilesFromFolderUnconditional(long[] fileMasterIds, long folderId) => throw VaultServer.Later("files");
        public void UpdateFileProperties(long[] fileMasterIds, PropInstParamArray[] propInstParamArrays) => throw VaultServer.Later("properties");
        public CompProp[] GetComponentProperties(long fileId, long[] componentIds) => throw VaultServer.Later("properties");
        public long[] GetContentSourceIdsByFileIds(long[] fileIds) => fileIds.Select(id => _server.FileContentSourceIds.TryGetValue(id, out long cs) ? cs : 0).ToArray();
        public BOM GetBOMByFileId(long fileId) => throw VaultServer.Later("BOMs");
        public FileAssocLite[] GetFileAssociationLitesByIds(long[] fileIds, FileAssocAlg algorithm, FileAssociationTypeEnum parentAssociationType, bool parentRecurse, FileAssociationTypeEnum childAssociationType, bool childRecurse, bool includeLibraryContents, bool includeRelatedDocuments, bool includeHidden) => throw VaultServer.Later("links");
        public FileAssocArray[] GetRevisionFileAssociationsByIds(long[] fileIds, FileAssociationTypeEnum parentAssociationType, bool parentRecurse, FileAssociationTypeEnum childAssociationType, bool childRecurse, bool includeRelatedDocuments, bool includeLibraryContents, bool includeHidden) => throw VaultServer.Later("links");
    }
}
