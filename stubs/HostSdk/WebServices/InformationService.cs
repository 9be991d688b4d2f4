// Stand-in for the SDK's InformationService: server information.
using System;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class InformationService
    {
        readonly VaultServer _server;
        internal InformationService(VaultServer server) { _server = server; }

        public string Url => _server.Url(nameof(InformationService));
        public Product[] GetSupportedProducts() { _server.Check(); return _server.Products.ToArray(); }
    }
}
