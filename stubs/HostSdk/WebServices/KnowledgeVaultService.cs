// Stand-in for the SDK's KnowledgeVaultService: vault and system options.
using System;
using System.Linq;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class KnowledgeVaultService
    {
        readonly VaultServer _server;
        internal KnowledgeVaultService(VaultServer server) { _server = server; }

        /// <summary>Null when the option is not set.</summary>
        public string GetVaultOption(string name) { _server.Check(); return _server.VaultOptions.TryGetValue(name, out string v) ? v : null; }
        /// <summary>A null value removes the option.</summary>
        public void SetVaultOption(string name, string value) { _server.Check(); VaultServer.SetOption(_server.VaultOptions, name, value); }
        public string GetSystemOption(string name) { _server.Check(); return _server.SystemOptions.TryGetValue(name, out string v) ? v : null; }
        public void SetSystemOption(string name, string value) { _server.Check(); VaultServer.SetOption(_server.SystemOptions, name, value); }

        /// <summary>For each role name, whether the session user holds that role.</summary>
        public bool[] CheckRolePermissions(string[] roles)
        {
            _server.Check();
            _server.UserRoles.TryGetValue(_server.LoggedInUserId, out string[] held);
            return roles.Select(r => held != null && held.Contains(r, StringComparer.OrdinalIgnoreCase)).ToArray();
        }
    }
}
