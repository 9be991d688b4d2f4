// Stand-in for the SDK's FilestoreService.
using System;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class FilestoreService
    {
        readonly VaultServer _server;
        internal FilestoreService(VaultServer server) { _server = server; }
    }
}
