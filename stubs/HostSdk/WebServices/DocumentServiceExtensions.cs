// Stand-in for the SDK's DocumentServiceExtensions: folder calls beside DocumentService.
using System;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class DocumentServiceExtensions
    {
        readonly VaultServer _server;
        internal DocumentServiceExtensions(VaultServer server) { _server = server; }

        public Folder AddFolderWithCategory(string name, long parentId, bool isLib, long catId) => throw VaultServer.Later("folders");
        public void UpdateFolderProperties(long[] folderIds, PropInstParamArray[] propInstParamArrays) => throw VaultServer.Later("folders");
    }
}
