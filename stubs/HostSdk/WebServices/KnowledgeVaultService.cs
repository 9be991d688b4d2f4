// Stand-in for the SDK's KnowledgeVaultService: vault and system options.
using System;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class KnowledgeVaultService
    {
        readonly VaultServer _server;
        internal KnowledgeVaultService(VaultServer server) { _server = server; }

        public string GetVaultOption(string name) => throw VaultServer.Later("options");
        public void SetVaultOption(string name, string value) => throw VaultServer.Later("options");
        public string GetSystemOption(string name) => throw VaultServer.Later("options");
        public void SetSystemOption(string name, string value) => throw VaultServer.Later("options");
        public bool[] CheckRolePermissions(string[] roles) => throw VaultServer.Later("permissions");
    }
}
