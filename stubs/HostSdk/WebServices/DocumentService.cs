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
                ?? throw VaultServer.Error("1011", "The folder " + path + " does not exist.");
        }

        public Folder AddFolder(string name, long parentId, bool isLib)
        {
            _server.Check();
            Folder parent = GetFoldersByIds(new[] { parentId })[0];
            string fullName = parent.FullName + "/" + name;
            if (_server.Folders.Any(f => string.Equals(f.FullName, fullName, StringComparison.OrdinalIgnoreCase)))
                throw VaultServer.Error("1011", "The folder " + fullName + " already exists.");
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
                ?? throw VaultServer.Error("1011", "No folder with id " + id + ".")).ToArray();
        }
    }
}
