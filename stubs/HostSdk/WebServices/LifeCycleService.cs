// Stand-in for the SDK's LifeCycleService: lifecycle definitions.
using System;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class LifeCycleService
    {
        readonly VaultServer _server;
        internal LifeCycleService(VaultServer server) { _server = server; }

        public LfCycDef[] GetAllLifeCycleDefinitions() => throw VaultServer.Later("items");
    }
}
