// Stand-in for the SDK's DocumentServiceExtensions.
using System;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class DocumentServiceExtensions
    {
        readonly VaultServer _server;
        internal DocumentServiceExtensions(VaultServer server) { _server = server; }
    }
}
