// Stand-in for the SDK's CustomEntityService: custom entities.
using System.Linq;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class CustomEntityService
    {
        readonly VaultServer _server;
        internal CustomEntityService(VaultServer server) { _server = server; }

        /// <summary>
        /// sortConditions are ignored here; the real service orders the hits by them.
        /// </summary>
        public CustEnt[] FindCustomEntitiesBySearchConditions(SrchCond[] conditions, SrchSort[] sortConditions, ref string bookmark, out SrchStatus searchStatus) =>
            _server.Page(_server.CustomEntities.Where(c => _server.Matches("CUSTENT", c.Id, conditions)), ref bookmark, out searchStatus);
        public CustEnt[] GetCustomEntitiesByIds(long[] customEntityIds) =>
            customEntityIds.Select(id => _server.CustomEntities.FirstOrDefault(c => c.Id == id) ?? throw VaultServer.Error("No custom entity with id " + id + ".")).ToArray();
    }
}
