// Stand-in for the SDK's PropertyService: property definitions and values.
using System;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class PropertyService
    {
        readonly VaultServer _server;
        internal PropertyService(VaultServer server) { _server = server; }

        public PropDef[] GetPropertyDefinitionsByEntityClassId(string entityClassId) => throw VaultServer.Later("properties");
        public PropDefInfo[] GetPropertyDefinitionInfosByEntityClassId(string entityClassId, long[] propDefIds) => throw VaultServer.Later("properties");
        public PropDef[] GetPropertyDefinitionsByContentSourceIdAndMoniker(long contentSourceId, string moniker) => throw VaultServer.Later("properties");
        public PropInst[] GetProperties(string entityClassId, long[] entityIds, long[] propDefIds) => throw VaultServer.Later("properties");
        public PropInst[] GetPropertiesByEntityIds(string entityClassId, long[] entityIds) => throw VaultServer.Later("properties");
        public PropCompFail[] GetPropertyComplianceFailuresByEntityIds(string entityClassId, long[] entityIds, bool filterPending) => throw VaultServer.Later("properties");
    }
}
