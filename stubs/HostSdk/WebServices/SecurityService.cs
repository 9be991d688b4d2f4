// Stand-in for the SDK's SecurityService: access control lists.
using System;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class SecurityService
    {
        readonly VaultServer _server;
        internal SecurityService(VaultServer server) { _server = server; }

        public bool[] CheckRolePermissions(string[] roles) => throw VaultServer.Later("permissions");
        public EntsAndACLs GetEntACLsByEntityIds(long[] entityIds) => throw VaultServer.Later("permissions");
        public ACL UpdateACL(long entityId, ACE[] entries, PrpgType propagation) => throw VaultServer.Later("permissions");
    }
}
