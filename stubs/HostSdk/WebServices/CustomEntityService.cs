// Stand-in for the SDK's CustomEntityService.
using System;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class CustomEntityService
    {
        readonly VaultServer _server;
        internal CustomEntityService(VaultServer server) { _server = server; }
    }
}
