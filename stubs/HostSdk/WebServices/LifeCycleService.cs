// Stand-in for the SDK's LifeCycleService: lifecycle definitions.
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class LifeCycleService
    {
        readonly VaultServer _server;
        internal LifeCycleService(VaultServer server) { _server = server; }

        public LfCycDef[] GetAllLifeCycleDefinitions() => _server.LifeCycles.ToArray();
    }
}
