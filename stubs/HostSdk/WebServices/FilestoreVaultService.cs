// Stand-in for the SDK's FilestoreVaultService: the vaults of the file store.
using System;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class FilestoreVaultService
    {
        readonly VaultServer _server;
        internal FilestoreVaultService(VaultServer server) { _server = server; }

        public KnowledgeVault[] GetAllKnowledgeVaults() { _server.Check(); return new[] { new KnowledgeVault { Id = _server.VaultId, Name = _server.Vault } }; }
    }
}
