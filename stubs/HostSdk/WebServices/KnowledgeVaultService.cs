// Stand-in for the SDK's KnowledgeVaultService.
using System;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class KnowledgeVaultService
    {
        readonly VaultServer _server;
        internal KnowledgeVaultService(VaultServer server) { _server = server; }
    }
}
