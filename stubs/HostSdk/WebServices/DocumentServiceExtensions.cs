// Stand-in for the SDK's DocumentServiceExtensions: folder calls beside DocumentService.
using System;
using System.Linq;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class DocumentServiceExtensions
    {
        readonly VaultServer _server;
        internal DocumentServiceExtensions(VaultServer server) { _server = server; }

        public Folder AddFolderWithCategory(string name, long parentId, bool isLib, long catId)
        {
            var cat = _server.Categories.FirstOrDefault(c => c.ID == catId) ?? throw VaultServer.Error("No category with id " + catId + ".");
            Folder folder = new DocumentService(_server).AddFolder(name, parentId, isLib);
            folder.Cat = VaultServer.CatInfoOf(cat);
            _server.StoreSystemValues("FLDR", folder.Id, name, folder.Cat);
            return folder;
        }

        public void UpdateFolderProperties(long[] folderIds, PropInstParamArray[] propInstParamArrays)
        {
            _server.Check();
            for (int i = 0; i < folderIds.Length; i++)
                foreach (PropInstParam p in propInstParamArrays[i].Items) _server.SetPropertyValue("FLDR", folderIds[i], p.PropDefId, p.Val);
        }
    }
}
