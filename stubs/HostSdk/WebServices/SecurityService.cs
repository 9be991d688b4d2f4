// Stand-in for the SDK's SecurityService: access control lists.
using System;
using System.Linq;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class SecurityService
    {
        readonly VaultServer _server;
        internal SecurityService(VaultServer server) { _server = server; }

        public bool[] CheckRolePermissions(string[] roles) => new KnowledgeVaultService(_server).CheckRolePermissions(roles);

        /// <summary>The ACL of each entity that has one.</summary>
        public EntsAndACLs GetEntACLsByEntityIds(long[] entityIds)
        {
            _server.Check();
            return new EntsAndACLs { ACLArray = entityIds.Where(_server.EntityACLs.ContainsKey).Select(id => _server.EntityACLs[id]).ToArray() };
        }

        /// <summary>
        /// The propagation argument is ignored in this stub; the SDK's UpdateACL uses it to decide
        /// how the ACL reaches the entity's children.
        /// </summary>
        public ACL UpdateACL(long entityId, ACE[] entries, PrpgType propagation)
        {
            _server.Check();
            return _server.EntityACLs[entityId] = new ACL { ACEArray = entries };
        }
    }
}
