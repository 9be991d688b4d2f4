// Stand-in for the SDK's JobService.
using System;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class JobService
    {
        readonly VaultServer _server;
        internal JobService(VaultServer server) { _server = server; }
    }
}
