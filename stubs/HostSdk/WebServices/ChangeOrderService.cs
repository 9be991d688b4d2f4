// Stand-in for the SDK's ChangeOrderService.
using System;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class ChangeOrderService
    {
        readonly VaultServer _server;
        internal ChangeOrderService(VaultServer server) { _server = server; }
    }
}
