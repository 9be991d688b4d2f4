// Stand-in for the SDK's ItemService.
using System;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class ItemService
    {
        readonly VaultServer _server;
        internal ItemService(VaultServer server) { _server = server; }
    }
}
