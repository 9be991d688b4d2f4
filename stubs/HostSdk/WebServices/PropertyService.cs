// Stand-in for the SDK's PropertyService.
using System;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class PropertyService
    {
        readonly VaultServer _server;
        internal PropertyService(VaultServer server) { _server = server; }
    }
}
