// Stand-in for the SDK's NumberingService: numbering schemes.
using System.Linq;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class NumberingService
    {
        readonly VaultServer _server;
        internal NumberingService(VaultServer server) { _server = server; }

        /// <summary>The activated schemes of the class, or (any other type) its default ones.</summary>
        public NumSchm[] GetNumberingSchemes(string entityClassId, NumSchmType numSchmType) =>
            _server.NumberingSchemes.Where(s => s.EntClassId == entityClassId && (numSchmType == NumSchmType.Activated ? s.IsAct : s.IsDflt)).ToArray();
    }
}
