// Stand-in for the SDK's NumberingService: numbering schemes.
using System;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class NumberingService
    {
        readonly VaultServer _server;
        internal NumberingService(VaultServer server) { _server = server; }

        public NumSchm[] GetNumberingSchemes(string entityClassId, NumSchmType numSchmType) => throw VaultServer.Later("items");
    }
}
