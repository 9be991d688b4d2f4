// Stand-in for the SDK's SecurityService.
using System;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class SecurityService
    {
        readonly VaultServer _server;
        internal SecurityService(VaultServer server) { _server = server; }
    }
}
