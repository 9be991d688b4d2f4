// Stand-in for the SDK's AdminService.
using System;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class AdminService
    {
        readonly VaultServer _server;
        internal AdminService(VaultServer server) { _server = server; }
    }
}
