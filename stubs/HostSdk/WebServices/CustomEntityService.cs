// Stand-in for the SDK's CustomEntityService: custom entities.
using System;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class CustomEntityService
    {
        readonly VaultServer _server;
        internal CustomEntityService(VaultServer server) { _server = server; }

        public CustEnt[] FindCustomEntitiesBySearchConditions(SrchCond[] conditions, SrchSort[] sortConditions, ref string bookmark, out SrchStatus searchStatus) => throw VaultServer.Later("custom entities");
        public CustEnt[] GetCustomEntitiesByIds(long[] customEntityIds) => throw VaultServer.Later("custom entities");
    }
}
