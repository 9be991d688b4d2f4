using Autodesk.Connectivity.WebServicesTools;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;

namespace Common4VLT.Tests
{
    /// <summary>A new stand-in server and a Connection on it, as a plug-in holds one.</summary>
    static class TestServer
    {
        public static Connection Connect(VaultServer server = null)
        {
            server = server ?? new VaultServer();
            return new Connection(new WebServiceManager(server), server.Vault, server.LoggedInUserId, server.Name, AuthenticationFlags.ReadOnly);
        }
    }
}
