/*
 * Checks that the Vault connection works and derives the database server host name. TrafficLights
 * shows a progress window that is yellow while it retries the workgroup lookup once a second,
 * green on success and salmon on failure; after waitMaxSeconds failed attempts it throws instead
 * of returning false. GetDbServerName reads the local workgroup's DbServer and drops any instance
 * name after a backslash.
 */
using System;
using System.Threading;
using Ixsato.EVVETIA.Common4VLT.Forms;
using Ixsato.EVVETIA.Common4VLT.Properties;
using Ixsato.EVVETIA.Common4VLT.Utilities;
using Autodesk.Connectivity.Explorer.Extensibility;

using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;
using Microsoft.Data.SqlClient;

namespace Ixsato.EVVETIA.Common4VLT
{
	public class ConnMaster
    {
        /// <summary>Checks Login to Vault-Server</summary>
        public static bool TrafficLights(IApplication vaultExplorer, string appName, out string wkgrpName, int waitMaxSeconds = 30)
        {
            bool connectionIsValid = false;
            wkgrpName = null;
            using (ProgressForm progressForm = new ProgressForm(appName, appName))
            {
                progressForm.Icon = IconMaster.Icon;                
                progressForm.BackColor = System.Drawing.Color.LightYellow;
                progressForm.Show();
                // Lets the form paint before the loop blocks the calling thread with Sleep.
                System.Windows.Forms.Application.DoEvents();
                int waitedSeconds = 0;
                string waitMessage = string.Empty;
                // The counter is raised before each attempt, so with waitMaxSeconds 30 at most 30
                // attempts are made, about 30 seconds plus call time; the number shown is that of
                // the previous attempt.
                do
                {
                    progressForm._ShowAdditionalInfo(string.Format(Resources.TrafficLights_ConnectingVaultServer, waitMessage), -1);

                    waitedSeconds += 1;
                    waitMessage = $"({waitedSeconds})";
                    try
                    {
                        // Success means only that this call did not throw; its exceptions are
                        // swallowed below and the lookup is retried.
                        wkgrpName = License.GetWkgrpName(vaultExplorer.Connection);
                        progressForm.BackColor = System.Drawing.Color.LightGreen;
                        progressForm._ShowAdditionalInfo(Resources.TrafficLights_VaultConnectionVerified, -1);
                        // Short pause so the green state is visible before the form is closed.
                        System.Threading.Thread.Sleep(400);
                        connectionIsValid = true;
                        break;
                    }
                    catch {  }
                    System.Threading.Thread.Sleep(1000);
                } while (!connectionIsValid && waitedSeconds < waitMaxSeconds);
                // Failure throws inside the using block, so the form is still disposed; the method
                // therefore returns only true.
                if (!connectionIsValid)
                {
                    progressForm.BackColor = System.Drawing.Color.LightSalmon;
                    progressForm._ShowAdditionalInfo(Resources.TrafficLights_VaultConnectionIsNotAvailable, -1);
                    throw new Exception(Resources.VaultConnectionWasNotProvidedToThePlugin + " " + Resources.RestartTheVaultExplorer);
                }
            }            
            return connectionIsValid;
        } 

        /// <summary>Retrieves the name of the database server.</summary>
        /// <returns>a string</returns>
        public static string GetDbServerName(Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection vltCn)
        {
            // Asks the replication service for the local workgroup and reuses the overload below.
            return GetDbServerName(vltCn.WebServiceManager.ReplicationService.GetLocalWorkgroup());
        }

        /// <summary>Retrieves the name of the database server.</summary>
        /// <returns>a string</returns>
        public static string GetDbServerName(Wkgrp wkgrp)        
        {
            // if the database server name has a backslash followed by the instance name --> remove that:
            string dbServer = wkgrp.DbServer;
            int indexOfBackslash = dbServer.IndexOf('\\');
            // Only a backslash after the first character is cut: "SQLHOST\INSTANCE" becomes
            // "SQLHOST", while a leading backslash is kept.
            if (indexOfBackslash > 0)
            {
                dbServer = dbServer.Substring(0, indexOfBackslash);
            }
            return dbServer;
        }
    }
}
