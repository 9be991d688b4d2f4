// Stand-in for the SDK's InformationService.
using System;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class InformationService
    {
        readonly VaultServer _server;
        internal InformationService(VaultServer server) { _server = server; }
    }
}
