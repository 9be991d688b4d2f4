using System;
using System.Linq;
using System.Text;
using Autodesk.Connectivity.WebServices;
using Autodesk.Connectivity.WebServicesTools;
using Autodesk.DataManagement.Client.Framework.Library;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Ixsato.EVVETIA.Common4VLT.Properties;

namespace Ixsato.EVVETIA.Common4VLT
{
    /// <summary>
    /// Shared admin helpers. Static members take a connection per call; instance members use the
    /// connection given to the constructor and cache users, groups and group infos until ClearCache
    /// is called.
    /// </summary>
    public class AdminMaster
    {
        public enum ProductRestrict
        {
            NoRestriction,
            WarningRestrictions,
            HardRestrictions
        }

        private Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection VaultConnection { get; set; }

        public AdminMaster(Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection vaultConnection)
        {
            VaultConnection = vaultConnection;
        }

        /// <summary>
        /// Returns VaultProductTypes type of the Vault.
        /// </summary>
        /// <param name="vltCn"></param>
        /// <returns></returns>
        public static Enums.VaultProductTypes GetVaultProduct(Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection vltCn)
        {
            // Basic is the fallback when the server reports neither edition; Professional is
            // checked first, so it wins when both flags are present.
            Enums.VaultProductTypes retVal = Enums.VaultProductTypes.Basic;
            var prods = vltCn.WebServiceManager.InformationService.GetSupportedProducts();
            if (prods.Any(p => p.IsProfessionalEdition))
            {
                retVal = Enums.VaultProductTypes.Professional;
            }
            else if (prods.Any(p => p.IsWorkgroupEdition))
            {
                retVal = Enums.VaultProductTypes.Workgroup;
            }
            return retVal;
        }

        /// <summary>
        /// Never returns null for a missing user: any failed lookup gives the localized
        /// unknown-user text.
        /// </summary>
        public static string GetUserNameByUserId(Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection cn, long userID)
        {
            Autodesk.Connectivity.WebServices.User user = null;
            if (GetUserByUserId(cn, userID, out user))
            {
                return user.Name;
            }
            return Properties.Resources.Gen_UnknownUser;
        }

        /// <summary>
        /// User ziskame pomoci <paramref name="userID"/>. Pokud nenajde vraci false
        /// </summary>
        /// <param name="cn"></param>
        /// <param name="userID"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public static bool GetUserByUserId(Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection cn, long userID, out Autodesk.Connectivity.WebServices.User user)
        {
            bool retVal = false;
            user = null;

            try
            {
                // First throws when no user matches, and the empty catch turns that into false, so
                // the null check after it never decides the result. Each call fetches the full
                // user list from the server.
                user = cn.WebServiceManager.AdminService.GetAllUsers().First(r => r.Id == userID);
                if (user != null)
                {
                    retVal = true;
                }
            }
            catch
            {

            }
            return retVal;
        }


        [Obsolete("použij zkrácenou GetExceptionMessage()", false)]
        public static string GetExceptionMessage(Exception ex, string stage, System.Reflection.MethodBase currentMethod, Type callingClass, System.Reflection.Assembly executingAssembly = null)
        {
            return GetExceptionMessage(ex, stage, currentMethod);
        }


        /// <summary>
        /// Vrati text dane vyjimky
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="step"></param>
        /// <param name="method"></param>
        /// <returns></returns>
        public static string GetExceptionMessage(Exception ex, string step = null, System.Reflection.MethodBase method = null)
        {
            StringBuilder strBld = new StringBuilder();
            // Yields "Namespace.Type" + separator + method name, for example "Ixsato.X.Foo" then
            // the resource text then "Run".
            if (null != method) strBld.Append(method.DeclaringType.FullName + Properties.Resources.Gen_ExceptionIn + method.Name);
            if (step != null)
                strBld.Append((strBld.Length > 0 ? "\r\n" : "") + step);

            // The dashed divider is added only when a method or stage header was written, so a
            // bare exception starts directly with its message.
            strBld.Append((strBld.Length > 0 ? "\r\n\r\n-----------\r\n" : "") + ExceptionParser.GetMessage(ex));

            var restrictions = ExceptionParser.GetRestrictions(ex);
            if (restrictions != null && restrictions.Count > 0)
            {
                // Server restrictions are listed one per line as code followed by its comma-joined
                // parameters.
                strBld.AppendFormat("\r\n\r\n{0}:", Ixsato.EVVETIA.Common4VLT.Properties.Resources.GetExceptionMessage_Restrictions);
                foreach (var item in restrictions)
                {
                    strBld.AppendFormat("\t\n{0}: {1}", item.RestrictionCode, string.Join(", ", item.Params.ToArray()));
                }
            }

            if (ex.InnerException != null)
            {
                // Recurses down the InnerException chain with the same stage and method, so each
                // level repeats the header inside its own block.
                strBld.AppendFormat("\r\n\r\n*************InnerException:\r\n{0}", GetExceptionMessage(ex.InnerException, step, method));
            }
            return strBld.ToString();
        }


        /// <summary>
        /// Vrati text dane vyjimky
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="stage"></param>
        /// <param name="currentMethod"></param>
        /// <returns></returns>
        public static string GetExceptionString(Exception ex, string stage = null, System.Reflection.MethodBase currentMethod = null)
        {
            // Readable message first, then the full ex.ToString() with its stack trace after a
            // long divider.
            StringBuilder strBld = new StringBuilder();
            strBld.Append(GetExceptionMessage(ex, stage, currentMethod));
            strBld.Append("\r\n\r\n------------------------------------------------------------------------------------------------------\r\n\r\n");
            strBld.Append(ex.ToString());
            return strBld.ToString();
        }


        /// <summary>
        /// Overeni zda aktualni uzivatel nalezi do skupiny <paramref name="groupName"/>
        /// <para>nalezi tez kdyz je skupina v sobe</para>
        /// </summary>
        /// <param name="wsMgr"></param>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public static bool UserIsMemberOfGroup(WebServiceManager wsMgr
            , string groupName)
        {
            // Returns false when the named group does not exist or any exception is thrown.
            var retVal = false;

            try
            {
                var usrGrp = wsMgr.AdminService.GetGroupByName(groupName);
                if (usrGrp != null)
                {
                    // Checks the session user of this web-service manager, not an arbitrary user.
                    var uID = wsMgr.AdminService.Session.User.Id;
                    var usrGrpInfos = wsMgr.AdminService.GetGroupInfoByGroupId(usrGrp.Id);
                    retVal = false;
                    if (usrGrpInfos.Users != null && usrGrpInfos.Users.Any(u1 => u1.Id == uID))
                    {
                        retVal = true;
                    }
                    else if (usrGrpInfos.Groups != null)
                    {
                        // Nested groups are searched depth first by name, with one server round
                        // trip per level. A cycle of groups containing each other would recurse
                        // until the stack overflows, which the empty catch cannot handle.
                        foreach (var g1 in usrGrpInfos.Groups)
                        {
                            if (UserIsMemberOfGroup(wsMgr, g1.Name))
                            {
                                retVal = true;
                                break;
                            }
                        }
                    }
                }
            }
            catch
            { }

            return retVal;
        }

        /// <summary>
        /// Overeni zda je uzivatel <paramref name="userId"/> clenem skupiny <paramref name="groupName"/>. Pokud user neni specifikovan pak je pouzit aktualni uzivatel Connection
        /// <para>nalezi tez, kdyz je user ve skupine, ktera je v jine skupine .....</para>
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="userId">pokud neni zadano bude pouzit aktualni uzivatel Connection</param>
        /// <returns></returns>
        public bool UserIsMemberOfGroup(string groupName, long userId = -1)
        {
            bool retVal = false;
            try
            {
                // Fetches all groups from the server on every call rather than using the cached
                // Groups property.
                var group = VaultConnection.WebServiceManager.AdminService.GetAllGroups().FirstOrDefault(r => r.Name.Equals(groupName, StringComparison.InvariantCultureIgnoreCase));
                if (group != null)
                {
                    retVal = UserIsMemberOfGroup(group.Id, userId);
                }
            }
            catch
            { }

            return retVal;
        }

        /// <summary>
        /// Overeni zda je uzivatel <paramref name="userId"/> clenem skupiny <paramref name="groupId"/>. Pokud user neni specifikovan pak je pouzit aktualni uzivatel Connection
        /// <para>nalezi tez, kdyz je user ve skupine, ktera je v jine skupine .....</para>
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="userId">pokud neni zadano bude pouzit aktualni uzivatel Connection</param>
        /// <returns></returns>
        public bool UserIsMemberOfGroup(long groupId, long userId = -1)
        {
            bool retVal = false;
            try
            {
                if (userId < 0)
                {
                    userId = VaultConnection.UserID;
                }
                // Uses the cached GroupInfos, so membership changes made after the first call are
                // not seen until ClearCache. A group id missing from the cache gives false.
                var grpInfo = GroupInfos.FirstOrDefault(g => g.Group.Id == groupId);
                if (grpInfo != null)
                {
                    if (grpInfo.Users != null && grpInfo.Users.Any(u => u.Id == userId))
                    {
                        retVal = true;
                    }
                    else if (grpInfo.Groups != null)
                    {
                        // Recursion follows nested groups by id; a group cycle recurses without
                        // end.
                        foreach (var g in grpInfo.Groups)
                        {
                            if (UserIsMemberOfGroup(g.Id, userId))
                            {
                                retVal = true;
                                break;
                            }
                        }
                    }
                }
            }
            catch
            { }
            return retVal;
        }


        private Autodesk.Connectivity.WebServices.GroupInfo[] m_GroupInfos;
        /// <summary>
        /// Vrati <see cref="Autodesk.Connectivity.WebServices.GroupInfo"/> skupiny
        /// </summary>
        public Autodesk.Connectivity.WebServices.GroupInfo[] GroupInfos
        {
            get
            {
                if (m_GroupInfos == null)
                {
                    // Reads Groups first, so the first access may make two server calls, and both
                    // caches are then filled.
                    m_GroupInfos = VaultConnection.WebServiceManager.AdminService.GetGroupInfosByGroupIds(Groups.Select(g => g.Id).ToArray());
                }
                return m_GroupInfos;
            }
        }



        private Autodesk.Connectivity.WebServices.Group[] m_Groups;
        /// <summary>
        /// Vrati <see cref="Autodesk.Connectivity.WebServices.Group"/> skupiny
        /// </summary>
        public Autodesk.Connectivity.WebServices.Group[] Groups
        {
            get
            {
                if (m_Groups == null)
                {
                    m_Groups = VaultConnection.WebServiceManager.AdminService.GetAllGroups();
                }
                return m_Groups;
            }
        }


        private Autodesk.Connectivity.WebServices.User[] m_Users;
        /// <summary>
        /// Vrati <see cref="Autodesk.Connectivity.WebServices.User"/> uzivatele
        /// </summary>
        public Autodesk.Connectivity.WebServices.User[] Users
        {
            get
            {
                if (m_Users == null)
                {
                    m_Users = VaultConnection.WebServiceManager.AdminService.GetAllUsers();
                }
                return m_Users;
            }
        }

        /// <summary>
        /// Pouzit pokud se nekdy mani seznam, napr user nebo skupiny apod, pokud se po zmene pouziva...
        /// </summary>
        public void ClearCache()
        {
            m_Users = null;
            m_Groups = null;
            m_GroupInfos = null;
        }


        /// <summary>
        /// Pokud ma <paramref name="cn"/> uzivatel Visible_Admin vraci true
        /// </summary>
        /// <param name="cn"></param>
        /// <returns></returns>
        [Obsolete("Přesunuto do třídy PermissionMaster", false)]
        public static bool UserIsAdministrator(Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection cn)
        {
            return UserIsAdministrator(cn, cn.UserID);
        }
        /// <summary>
        /// Pokud ma user <paramref name="userID"/> vraci true
        /// </summary>
        /// <param name="vltCn"></param>
        /// <param name="userID"></param>
        /// <returns></returns>
        [Obsolete("Přesunuto do třídy PermissionMaster", false)]
        public static bool UserIsAdministrator(Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection vltCn, long userID)
        {
            bool retVal = false;
            try
            {
                // Permission id 111 is the one tested here; an error is rethrown with a localized
                // prefix and only the original message text, losing its stack trace.
                retVal = vltCn.WebServiceManager.AdminService.GetPermissionsByUserId(userID).Any(p => p.Id == (long)PermissionMaster.Permissions.ManageSite);
            }
            catch (Exception ex)
            {
                throw new Exception(Ixsato.EVVETIA.Common4VLT.Properties.Resources.UserIsAdministrator_Exception + ex.Message);
            }
            return retVal;
        }
    }
}
