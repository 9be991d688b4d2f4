using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace Ixsato.EVVETIA.Common4VLT
{
    public class VaultOption
    {
        private string _optionValue = string.Empty;
        private string _optionDescription = string.Empty;
        private bool _visibleForAdminOnly = false;

        public VaultOption(string OptionDefaultValue, string OptionDescription = "", bool VisibleForAdminOnly = false)
        {
            _optionValue = OptionDefaultValue;
            _optionDescription = OptionDescription;
            _visibleForAdminOnly = VisibleForAdminOnly;
        }

        public string OptionValue { get { return _optionValue; } set { _optionValue = value; } }
        public string OptionDescription { get { return _optionDescription; } set { _optionDescription = value; } }
        public bool VisibleForAdminOnly { get { return _visibleForAdminOnly; } }

        /// <summary>
        /// Just read an option string value from vault.
        /// Doesn't point to a specific Vault server.
        /// </summary>
        /// <param name="knowledgeSvc">Connection vltCn.WebServiceManager.KnowledgeVaultService</param>
        /// <param name="optionName">Option Name ID</param>
        /// <param name="optionDefaultValue">Value if the option was not found/setup</param>
        /// <returns>returns the option string value or the optionDefaultValue</returns>
        /// <exception cref="Exception"></exception>
        public static string ReadVaultOption(KnowledgeVaultService knowledgeSvc, string optionName, string optionDefaultValue)
        {
            string result = null;
            try
            {
                result = knowledgeSvc.GetVaultOption(optionName);
                if (result == null)
                    result = optionDefaultValue;
            }
            catch (Exception ex)
            {
                throw new Exception(MethodInfo.GetCurrentMethod().Name + ": " + ex.Message);
            }

            return result;

        }

        /// <summary>
        /// Read an option string value from vault but prefixed with the vault server name.
        /// </summary>
        /// <param name="vltCn">Connection, to use the WebServiceManager.KnowledgeVaultService and the Server name.</param>
        /// <param name="optionName">Option Name ID, until 50 chars server name + option name are cut at 50 chars.</param>
        /// <param name="optionDefaultValue">Value if the option was not found/setup</param>
        /// <returns>returns the option string value or the optionDefaultValue</returns>
        /// <exception cref="Exception"></exception>
        public static string ReadVaultOptionWithSite(Connection vltCn, string optionName, string optionDefaultValue)
        {
            string result = null;
            try
            {
                //Prefix SERVERNAME.COMPANY.COM: and cut what's over 50 chars
                string fullOptionName = GetVaultOptionNameWithSite(vltCn, optionName);
                result = ReadVaultOption(vltCn.WebServiceManager.KnowledgeVaultService, fullOptionName, optionDefaultValue);
            }
            catch (Exception ex)
            {
                throw new Exception(MethodInfo.GetCurrentMethod().Name + ": " + ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Example: Server "vlt01:8080" and optionName "Jobs" give "vlt01.Jobs", cut to
        /// nameMaxLength. Limits outside 1 to 50 become 50.
        /// </summary>
        public static string GetVaultOptionNameWithSite(Connection vltCn, string optionName, int nameMaxLength = 50)
        {
            string result = null;
            try
            {
                if (nameMaxLength < 1 || nameMaxLength > 50)
                    nameMaxLength = 50;

                // The port is dropped so the name stays the same whatever port is used.
                result = vltCn.Server.Split(':')[0] + "." + optionName;
                if (result.Length > nameMaxLength)
                    result = result.Substring(0, nameMaxLength);
            }
            catch (Exception ex)
            {
                throw new Exception(MethodInfo.GetCurrentMethod().Name + ": " + ex.Message);
            }

            return result;
        }
        /// <summary>
        /// Write an option string value from vault but prefixed with the vault server name.
        /// </summary>
        /// <param name="vltCn">Connection, to use the WebServiceManager.KnowledgeVaultService and the Server name.</param>
        /// <param name="optionName">Option Name ID, until 50 chars server name + option name are cut at 50 chars.</param>
        /// <param name="optionValue">Option value, if empty the option will be deleted from the vault database.</param>
        /// <exception cref="Exception"></exception>
        public static void WriteVaultOptionWithSite(Connection vltCn, string optionName, string optionValue)
        {
            try
            {
                string fullOptionName = GetVaultOptionNameWithSite(vltCn, optionName);
                vltCn.WebServiceManager.KnowledgeVaultService.SetVaultOption(fullOptionName, optionValue);
            }
            catch (Exception ex)
            {
                throw new Exception(MethodInfo.GetCurrentMethod().Name + ": " + ex.Message);
            }
        }

        public static List<string> GetVaultOptionToListString(Connection vltCn, string optionName, string optionDefaultValue, string separator = "|")
        {
            List<string> result = new List<string>();
            try
            {
                var s = ReadVaultOption(vltCn.WebServiceManager.KnowledgeVaultService, optionName, optionDefaultValue); //List<string> separated by "|"
                if (!string.IsNullOrEmpty(s))
                {
                    // Every character of separator splits on its own, empty parts are dropped, and
                    // each part is trimmed.
                    var list = s.Split(separator.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    if (list.Length > 0)
                        foreach (var o in list)
                            result.Add(o.Trim());
                }
            }
            catch (Exception ex)
            {
                throw new Exception(MethodInfo.GetCurrentMethod().Name + ": " + ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Joins the options optionName_0, optionName_1 and so on until the first missing one, so a
        /// gap in the numbering ends the value early. Returns an empty string when nothing is
        /// stored.
        /// </summary>
        public static string LoadVaultOption(Connection vltCn, string optionName)
        {
            StringBuilder sb = new StringBuilder();

            bool readOption = true;
            int counter = 0;
            try
            {
                while (readOption)
                {
                    // A null default lets a missing part be told apart from an empty one.
                    string o = ReadVaultOption(vltCn.WebServiceManager.KnowledgeVaultService, string.Format("{0}_{1}", optionName, counter), null);
                    if (o != null)
                        sb.Append(o);
                    else
                        readOption = false;
                    counter++;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(MethodInfo.GetCurrentMethod().Name + ": " + ex.Message);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Writes the value as numbered parts of up to 3990 characters, the layout LoadVaultOption
        /// reads back. A null optionValue throws.
        /// </summary>
        public static void SaveVaultOption(Connection vltCn, string optionName, string optionValue)
        {
            try
            {
                //Se optionValue tiver mais que 3990 vai dar erro que a mensagem é muito longa, então vou quebrar em várias partes.
                int partMaxLength = 3990;
                int counter = 0;

                System.Collections.Generic.Dictionary<string, string> vaultConfigOption = new System.Collections.Generic.Dictionary<string, string>();
                string restOptionValue = optionValue;
                // Example: 8000 characters give optionName_0 (3990), optionName_1 (3990),
                // optionName_2 (20), and optionName_3 is set to null.
                while (restOptionValue.Length > partMaxLength)
                {
                    vaultConfigOption.Add(string.Format("{0}_{1}", optionName, counter), restOptionValue.Substring(0, partMaxLength));
                    restOptionValue = restOptionValue.Substring(partMaxLength);
                    counter++;
                }
                if (restOptionValue != string.Empty)
                {
                    vaultConfigOption.Add(string.Format("{0}_{1}", optionName, counter), restOptionValue);
                    counter++;
                }
                // The null part ends the sequence for LoadVaultOption, even when an older value
                // had more parts stored beyond it.
                vaultConfigOption.Add(string.Format("{0}_{1}", optionName, counter), null); //Esse limpa o fim, caso tenha algo além de counter nesse nome

                //Joga no banco
                foreach (var o in vaultConfigOption)
                {
                    // Parts are written one by one, so a failure partway leaves a mix of old and
                    // new parts.
                    vltCn.WebServiceManager.KnowledgeVaultService.SetVaultOption(o.Key, o.Value);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(MethodInfo.GetCurrentMethod().Name + ": " + ex.Message);
            }
        }
    }
}
