// Stand-in for the SDK's CategoryService.
using System;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class CategoryService
    {
        readonly VaultServer _server;
        internal CategoryService(VaultServer server) { _server = server; }
    }
}
