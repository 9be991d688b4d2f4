// Stand-in for the SDK's DocumentService: folders and files of the in-memory server.
using System;
using System.Collections.Generic;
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
                Id = _server.NewId(), Name = name, FullName = fullName, ParId = parentId, IsLib = isLib, Cat = _server.DefaultCat("FLDR"),
                CreateDate = DateTime.Now, CreateUserId = _server.LoggedInUserId, CreateUserName = _server.LoggedInUserName,
            };
            _server.Folders.Add(folder);
            _server.StoreSystemValues("FLDR", folder.Id, name, folder.Cat);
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

        public File[] GetFilesByIds(long[] fileIds)
        {
            _server.Check();
            return fileIds.Select(_server.FileById).ToArray();
        }

        public FileArray[] GetFilesByMasterIds(long[] fileMasterIds)
        {
            _server.Check();
            return fileMasterIds.Select(m => new FileArray { Files = _server.Files.Where(f => f.MasterId == m).OrderBy(f => f.VerNum).ToArray() }).ToArray();
        }

        public File[] GetLatestFilesByIds(long[] fileIds) => GetLatestFilesByMasterIds(GetFilesByIds(fileIds).Select(f => f.MasterId).ToArray());

        public File[] GetLatestFilesByMasterIds(long[] fileMasterIds)
        {
            _server.Check();
            return fileMasterIds.Select(_server.LatestFile).ToArray();
        }

        /// <summary>The latest version at each path; a missing path gives a file with Id -1.</summary>
        public File[] FindLatestFilesByPaths(string[] filePaths)
        {
            _server.Check();
            return filePaths.Select(p => _server.Files.Where(f => string.Equals(_server.FilePath(f), p, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(f => f.VerNum).FirstOrDefault() ?? new File { Id = -1, MasterId = -1 }).ToArray();
        }

        /// <summary>The files under the folders whose property values equal each condition's text, one page per call; the bookmark
        /// tells where the next page starts. Files the logged-in user may not read count in TotalHits but are left out of their
        /// page; an empty page comes back null.</summary>
        public File[] FindFilesBySearchConditions(SrchCond[] conditions, SrchSort[] sortConditions, long[] folderIds, bool recurseFolders, bool latestOnly, ref string bookmark, out SrchStatus searchStatus)
            => FindFileFoldersBySearchConditions(conditions, sortConditions, folderIds, recurseFolders, latestOnly, ref bookmark, out searchStatus)?.Select(ff => ff.File).ToArray();

        /// <summary>
        /// sortConditions reach no code here, so hits keep their stored order; the real service
        /// sorts them.
        /// </summary>
        public FileFolder[] FindFileFoldersBySearchConditions(SrchCond[] conditions, SrchSort[] sortConditions, long[] folderIds, bool recurseFolders, bool latestOnly, ref string bookmark, out SrchStatus searchStatus)
        {
            var folders = GetFoldersByIds(folderIds).Concat(recurseFolders ? folderIds.SelectMany(id => GetFoldersByParentId(id, true)) : new Folder[0]).ToArray();
            var hits = _server.Files.Where(f => folders.Any(d => d.Id == f.FolderId) && (!latestOnly || _server.LatestFile(f.MasterId) == f)
                && _server.Matches(FILE.CLASS_ID, f.Id, conditions));
            return _server.Page(hits.Select(f => new FileFolder { File = f, Folder = folders.First(d => d.Id == f.FolderId) }), ref bookmark, out searchStatus, ff => ff.File.MasterId);
        }
        public Folder[] GetFoldersByFileMasterId(long fileMasterId) => GetFoldersByIds(new[] { _server.LatestFile(fileMasterId).FolderId });
        public bool GetUniqueFileNameRequired() { _server.Check(); return _server.UniqueFileNameRequired; }

        public ByteArray[] GetDownloadTicketsByFileIds(long[] fileIds) => GetFilesByIds(fileIds).Select(f => new ByteArray { Bytes = VaultServer.Ticket(f.Id) }).ToArray();

        /// <summary>
        /// The comment is dropped here; the real service keeps it on the new version.
        /// </summary>
        public File AddUploadedFile(long folderId, string fileName, string comment, DateTime lastWrite, FileAssocParam[] associations, BOM bom, FileClassification fileClassification, bool hidden, ByteArray uploadTicket)
        {
            string path = GetFoldersByIds(new[] { folderId })[0].FullName + "/" + fileName;
            if (_server.Files.Any(f => string.Equals(f.Name, fileName, StringComparison.OrdinalIgnoreCase) && (_server.UniqueFileNameRequired || f.FolderId == folderId)))
                throw VaultServer.Error("The file name " + fileName + " is already used: " + path);
            FileContent content = _server.Content(uploadTicket.Bytes).Copy();
            content.Bom = bom;
            return _server.AddVersion(null, folderId, fileName, lastWrite, fileClassification, hidden, content, associations);
        }

        /// <summary>
        /// The option, localPath and comment are dropped here; the real service records the local
        /// path on the checked-out file.
        /// </summary>
        public File CheckoutFile(long fileId, CheckoutFileOptions option, string machineName, string localPath, string comment, out ByteArray downloadTicket)
        {
            _server.Check();
            File file = _server.LatestFile(_server.FileById(fileId).MasterId);
            if (file.CheckedOut) throw VaultServer.Restricted("The file " + file.Name + " is already checked out.", "FileCheckedOut", file.Name);
            file.CheckedOut = true;
            file.CkOutUserId = _server.LoggedInUserId;
            file.CkOutMach = machineName;
            downloadTicket = new ByteArray { Bytes = VaultServer.Ticket(file.Id) };
            return file;
        }

        public File UndoCheckoutFile(long fileMasterId, out ByteArray downloadTicket)
        {
            _server.Check();
            File file = _server.LatestFile(fileMasterId);
            file.CheckedOut = false;
            file.CkOutUserId = 0;
            file.CkOutMach = null;
            downloadTicket = new ByteArray { Bytes = VaultServer.Ticket(file.Id) };
            return file;
        }

        /// <summary>A new version; without an upload ticket it keeps the content of the checked-out version.</summary>
        public File CheckinUploadedFile(long fileMasterId, string comment, bool keepCheckedOut, DateTime lastWrite, FileAssocParam[] associations, BOM bom, bool copyBom, string newFileName, FileClassification fileClassification, bool hidden, ByteArray uploadTicket)
        {
            // The comment is dropped here too; the real service stores it on the version it
            // creates.
            _server.Check();
            File prev = _server.LatestFile(fileMasterId);
            if (!prev.CheckedOut || prev.CkOutUserId != _server.LoggedInUserId) throw VaultServer.Error("The file " + prev.Name + " is not checked out to you.");
            FileContent old = _server.FileContents[prev.Id];
            FileContent content = uploadTicket?.Bytes == null ? old.Copy() : _server.Content(uploadTicket.Bytes).Copy();
            content.Bom = bom ?? (copyBom ? content.Bom ?? old.Bom : null);
            File file = _server.AddVersion(prev, prev.FolderId, newFileName ?? prev.Name, lastWrite, fileClassification, hidden, content, associations);
            if (keepCheckedOut) { file.CheckedOut = true; file.CkOutUserId = prev.CkOutUserId; file.CkOutMach = prev.CkOutMach; }
            prev.CheckedOut = false;
            return file;
        }

        public void DeleteFileVersions(long[] fileIds) => DeleteVersions(fileIds, true);
        public void DeleteFileVersionsUnconditional(long[] fileIds) => DeleteVersions(fileIds, false);

        void DeleteVersions(long[] fileIds, bool checkUse)
        {
            foreach (File file in GetFilesByIds(fileIds))
            {
                if (checkUse && _server.IsUsed(file)) throw VaultServer.Restricted("The file version " + file.Name + " (" + file.VerNum + ") is used by another file.", "FileUsed", file.Name);
                _server.RemoveVersion(file);
            }
        }

        public void DeleteFilesFromFolder(long[] fileMasterIds, long folderId) => DeleteFiles(fileMasterIds, folderId, true);
        public void DeleteFilesFromFolderUnconditional(long[] fileMasterIds, long folderId) => DeleteFiles(fileMasterIds, folderId, false);

        void DeleteFiles(long[] fileMasterIds, long folderId, bool check)
        {
            _server.Check();
            foreach (long masterId in fileMasterIds)
            {
                File[] versions = _server.Files.Where(f => f.MasterId == masterId && f.FolderId == folderId).ToArray();
                if (versions.Length == 0) throw VaultServer.Error("No file with master id " + masterId + " in folder " + folderId + ".");
                if (check && versions.Any(f => f.CheckedOut || _server.IsUsed(f)))
                    throw VaultServer.Restricted("The file " + versions[0].Name + " is checked out or used by another file.", versions.Any(f => f.CheckedOut) ? "FileCheckedOut" : "FileUsed", versions[0].Name);
                foreach (File f in versions) _server.RemoveVersion(f);
            }
        }
        /// <summary>Writes each array of values to the latest version of the file master at the same index.</summary>
        public void UpdateFileProperties(long[] fileMasterIds, PropInstParamArray[] propInstParamArrays)
        {
            for (int i = 0; i < fileMasterIds.Length; i++)
                foreach (PropInstParam p in propInstParamArrays[i].Items)
                    _server.SetPropertyValue(FILE.CLASS_ID, _server.LatestFile(fileMasterIds[i]).Id, p.PropDefId, p.Val);
        }

        /// <summary>The file's component properties, each with the definition mapped to its moniker for the file's content source (0 if none;
        /// a file mapping first, else another class's, negative for a class cloaked from the user).</summary>
        public CompProp[] GetComponentProperties(long fileId, long[] componentIds)
        {
            var mappings = _server.Mappings(fileId).ToList();
            return _server.FileContents[fileId].ComponentProperties.Select(p =>
            {
                var onMoniker = mappings.Where(x => string.Equals(x.Map.ContentPropertyDefinition.Moniker, p.Key, StringComparison.OrdinalIgnoreCase)).ToList();
                var (def, map) = onMoniker.OrderBy(x => x.Map.EntityClassId != FILE.CLASS_ID).FirstOrDefault();
                long id = def?.Id ?? 0;
                // A property mapped to be written into the file gives the vault's value, which a sync writes into the content.
                object vaultValue = onMoniker.Any(x => x.Def.Id == id && x.Map.EntityClassId == FILE.CLASS_ID && x.Map.IsWriteMapping) ? _server.GetPropertyValue(FILE.CLASS_ID, fileId, id) : null;
                return new CompProp { PropDefId = _server.CloakedEntityClasses.Contains(map?.EntityClassId) ? -id : id, EntClassId = map?.EntityClassId ?? FILE.CLASS_ID, Moniker = p.Key, DispName = p.Key,
                    Val = vaultValue ?? p.Value };
            }).ToArray();
        }

        /// <summary>Each file's content-source provider id by the file's extension (0 if none).</summary>
        public long[] GetContentSourceIdsByFileIds(long[] fileIds) => fileIds.Select(_server.ContentSourceId).ToArray();
        /// <summary>The caller's own copy of the stored BOM, as a reply read off the wire is.</summary>
        public BOM GetBOMByFileId(long fileId)
        {
            BOM bom = _server.FileContents[GetFilesByIds(new[] { fileId })[0].Id].Bom;
            return bom == null ? null : new BOM { CompArray = Copy(bom.CompArray), CompAttrArray = Copy(bom.CompAttrArray), InstArray = Copy(bom.InstArray),
                PropArray = Copy(bom.PropArray), SchmArray = Copy(bom.SchmArray), SchmOccArray = Copy(bom.SchmOccArray) };
        }

        /// <summary>A copy of each row; the rows hold plain values only.</summary>
        static T[] Copy<T>(T[] rows) => rows?.Select(r => (T)MemberwiseCloneMethod.Invoke(r, null)).ToArray();
        static readonly System.Reflection.MethodInfo MemberwiseCloneMethod = typeof(object).GetMethod("MemberwiseClone", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

        /// <summary>The child associations of each file (deeper levels too when childRecurse); LatestConsumable points at the children's latest versions.</summary>
        public FileAssocLite[] GetFileAssociationLitesByIds(long[] fileIds, FileAssocAlg algorithm, FileAssociationTypeEnum parentAssociationType, bool parentRecurse, FileAssociationTypeEnum childAssociationType, bool childRecurse, bool includeLibraryContents, bool includeRelatedDocuments, bool includeHidden)
            => fileIds.SelectMany(id => Children(id, childAssociationType, childRecurse, includeHidden)).Select(a => new FileAssocLite
            {
                CldFileId = algorithm == FileAssocAlg.LatestConsumable ? _server.LatestFile(_server.FileById(a.CldFileId).MasterId).Id : a.CldFileId,
                Typ = a.Typ, Source = a.Source, RefId = a.RefId, ExpectedVaultPath = a.ExpectedVaultPath,
            }).ToArray();

        /// <summary>A file with no children gets a null FileAssocs, as an empty array arrives off the wire.</summary>
        public FileAssocArray[] GetRevisionFileAssociationsByIds(long[] fileIds, FileAssociationTypeEnum parentAssociationType, bool parentRecurse, FileAssociationTypeEnum childAssociationType, bool childRecurse, bool includeRelatedDocuments, bool includeLibraryContents, bool includeHidden)
            => fileIds.Select(id => Children(id, childAssociationType, childRecurse, includeHidden).Select(a => new FileAssoc { CldFile = _server.FileById(a.CldFileId) }).ToArray())
                .Select(assocs => new FileAssocArray { FileAssocs = assocs.Length == 0 ? null : assocs }).ToArray();

        /// <summary>
        /// Only child links are followed here, and parentAssociationType and parentRecurse reach no
        /// code; the real GetFileAssociationLitesByIds also returns a file's parent associations
        /// when asked.
        /// </summary>
        IEnumerable<FileAssocParam> Children(long fileId, FileAssociationTypeEnum type, bool recurse, bool includeHidden)
        {
            _server.Check();
            _server.FileById(fileId);
            var children = _server.FileAssociations[fileId].Where(a => (a.Typ & type) != 0 && (includeHidden || !_server.FileById(a.CldFileId).Hidden)).ToArray();
            return recurse ? children.Concat(children.SelectMany(a => Children(a.CldFileId, type, true, includeHidden))) : children;
        }
    }
}
