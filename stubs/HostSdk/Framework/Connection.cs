// Stand-in for the SDK framework's Connection: a logged-in session on one in-memory server.
using System.Linq;
using Autodesk.Connectivity.WebServicesTools;
using Autodesk.DataManagement.Client.Framework.Vault.Folders;

namespace Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections
{
    /// <summary>
    /// Only ReadOnly exists in this stub, while the SDK's AuthenticationFlags also has other values
    /// such as Standard.
    /// </summary>
    public enum AuthenticationFlags { ReadOnly }

    public class Connection
    {
        readonly int _session;

        public Connection(WebServiceManager webServiceManager, string vault, long userId, string server, AuthenticationFlags authFlags)
        {
            WebServiceManager = webServiceManager;
            Vault = vault;
            UserID = userId;
            Server = server;
            _session = webServiceManager.StandInServer.Session;
            FolderManager = new FolderManager(this);
            FileManager = new FileManager(this);
            PropertyManager = new PropertyManager(this);
            CategoryManager = new CategoryManager(this);
            ConfigurationManager = new ConfigurationManager(this);
        }

        public WebServiceManager WebServiceManager { get; }
        public string Vault { get; }
        public long UserID { get; }
        public string Server { get; }
        public string UserName => WebServiceManager.StandInServer.Users.FirstOrDefault(u => u.Id == UserID)?.Name;
        public bool IsConnected => WebServiceManager.StandInServer.IsReachable && _session == WebServiceManager.StandInServer.Session;
        public FolderManager FolderManager { get; }
        public FileManager FileManager { get; }
        public PropertyManager PropertyManager { get; }
        public CategoryManager CategoryManager { get; }
        public ConfigurationManager ConfigurationManager { get; }
    }
}
