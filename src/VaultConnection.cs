/*
 * Keeps a usable vault Connection and remembers a clone of the WebServiceManager that created it.
 * The Get overloads return the current connection and rebuild it from that clone when it is null
 * or no longer connected. A rebuild uses the server, vault and user Id captured at construction,
 * requests read-only authentication, and retries every 500 ms until TimeLimitToRecreateInSeconds
 * has passed, then throws. Callers can supply a newer connection or manager, which replaces what
 * is kept for later rebuilds.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Ixsato.EVVETIA.Common4VLT.Utilities;
using Autodesk.Connectivity.WebServices;
using Autodesk.Connectivity.WebServicesTools;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;


namespace Ixsato.EVVETIA.Common4VLT
{
    public class VaultConnection
    {
        string Server { get; set; }
        string Vault { get; set; }
        /// <summary>
        /// Set in the constructor from the given connection and reused for each rebuild.
        /// </summary>
        long UserId { get; set; } = -1;

        WebServiceManager OriginalWebServiceManager { get; set; }
        Connection VaultConn { get; set; }
        public Logger Logger { get; set; }
        int TimeLimitToRecreateInSeconds { get; set; } = -1;

        public VaultConnection(Connection vaultConnection, Logger logger = null, int timeLimitToRecreateInSeconds = 60)
        {
            // Runs first and reads vaultConnection.WebServiceManager, so a connection with no
            // manager fails here.
            SetProperties(vaultConnection);
            Server = vaultConnection.Server;
            Vault = vaultConnection.Vault;
            UserId = vaultConnection.UserID;
            if (logger == null)
                Logger = new Logger(System.Reflection.Assembly.GetExecutingAssembly(), System.Diagnostics.TraceLevel.Warning, true);
            else
                Logger = logger;

            TimeLimitToRecreateInSeconds = timeLimitToRecreateInSeconds;
        }

        /// <summary>
        /// Blocks the calling thread; with the default 60 seconds this makes roughly 120 attempts
        /// before it throws.
        /// </summary>
        private void CreateVaultConnection(WebServiceManager webServiceManager)
        {
            var t0 = DateTime.Now;

            while (true)
            {
                Logger.Log($"Creating the connection with server {this.Server} and vault {Vault}.", System.Diagnostics.TraceLevel.Verbose);
                VaultConn = new Connection(webServiceManager, Vault, UserId, Server, Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.AuthenticationFlags.ReadOnly);

                if (TestConnection(VaultConn))
                {
                    Logger.Log($"The connection with server {Server} and vault {Vault} is an established reality.", System.Diagnostics.TraceLevel.Info);
                    // After a success, a fresh clone of the manager that worked is kept for the
                    // next rebuild.
                    OriginalWebServiceManager = webServiceManager.Clone();
                    return;
                }

                // The time is checked after each attempt, so even a limit of zero or less allows
                // one try.
                if ((DateTime.Now - t0).TotalSeconds > TimeLimitToRecreateInSeconds)
                {
                    Logger.Log($"Not able to (re)create a connection with server {Server} and vault {Vault}.", System.Diagnostics.TraceLevel.Error);
                    throw new Exception("Not able to (re)create a connection with server " + Server + " and vault " + Vault + ".");
                }

                System.Threading.Thread.Sleep(500);
            }
        }

        private bool TestConnection(Connection vaultConn)
        {
            bool result = false;
            if (vaultConn != null)
                if (vaultConn.IsConnected)
                    result = true;
            return result;
        }

        /// <summary>
        /// Rebuilds only when the current connection is null or reports it is not connected;
        /// otherwise it returns the existing instance unchanged.
        /// </summary>
        public Connection Get()
        {
            if (!TestConnection(VaultConn))
            {
                Logger.Log($"VaultConnection is null, recreating the vault connection with server {Server} {Vault} from the original web services manager.", System.Diagnostics.TraceLevel.Warning);
                CreateVaultConnection(OriginalWebServiceManager);
            }

            return VaultConn;
        }

        /// <summary>
        /// A connected argument replaces both the connection and the saved manager; an unusable one
        /// is ignored and no rebuild is attempted.
        /// </summary>
        public Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection Get(Connection vaultConnection)
        {
            if (TestConnection(vaultConnection))
            {
                SetProperties(vaultConnection);
            }
            return VaultConn;
        }

        /// <summary>
        /// A different, usable manager replaces the saved clone; the rebuild uses the saved clone.
        /// </summary>
        public Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection Get(WebServiceManager webServiceManager)
        {
            // A null manager, or one without a DocumentService, is ignored.
            if (webServiceManager != null &&
                webServiceManager.DocumentService != null &&
                !webServiceManager.Equals(OriginalWebServiceManager))
            {
                Logger.Log($"A new Web Services Manager of server {Server} {Vault} was passed to the connection. Using it to (re)create it.", System.Diagnostics.TraceLevel.Warning);
                OriginalWebServiceManager = webServiceManager.Clone();
            }

            if (!TestConnection(VaultConn))
            {
                CreateVaultConnection(OriginalWebServiceManager);
            }

            return VaultConn;
        }

        /// <summary>
        /// Keeps a clone of the connection's manager for rebuilds, in addition to the connection
        /// itself.
        /// </summary>
        private void SetProperties(Connection conn)
        {
            VaultConn = conn;
            OriginalWebServiceManager = conn.WebServiceManager.Clone();
        }


    }
}
