using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ixsato.EVVETIA.Common4VLT.Properties;
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;

namespace Ixsato.EVVETIA.Common4VLT
{
    /// <summary>
    /// Looks up custom entities by name and, optionally, by an identifier property.
    /// </summary>
    public class CustEntMaster
    {        
        #region properties
        private Connection Connection { get; set; }
        #endregion properties

        #region constructors
        public CustEntMaster(Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection vltCn)
        {
            Connection = vltCn;
        }
        #endregion constructors

        #region methodsstatic
        /// <summary>Check if a custom entity with the provided name (from property [System.Name]) and, if given, the guid (from property [Item Master GUID]) exists</summary>
        /// <param name="vltCn">The Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection object</param>
        /// <param name="ceGuid">If not empty, a custom entity will only be found if the property [Item Master GUID] has exactly this value</param>
        /// <param name="ceName">A custom entity will only be found if the property [System.Name] has exactly this value</param>
        /// <param name="ce">the found custom entity or null</param>
        public static bool CustEntExists(Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection vltCn, string ceGuid, string ceName, out CustEnt ce)
        {
            ce = null;
            string action = Resources.NoActionYet;
            try
            {
                List<SrchCond> SrchConds = new List<SrchCond>();
                action = Resources.CreateSearchConditionsForCustomEnties;
                SrchCond srchCond = new SrchCond();
                srchCond.PropDefId = vltCn.PropertyManager.GetPropertyDefinitionBySystemName(PropertyDefinitionNames.Name).Id;
                srchCond.PropTyp = PropertySearchType.SingleProperty;
                srchCond.SrchOper = (long)SearchOperator.Equals;
                srchCond.SrchRule = SearchRuleType.Must;
                srchCond.SrchTxt = ceName;
                // The name condition is always added; a null or empty ceName is still sent as
                // search text.
                SrchConds.Add(srchCond);
                // The GUID condition is added only when it is not blank; both conditions are Must,
                // so they combine with AND, not OR.
                if (!String.IsNullOrWhiteSpace(ceGuid))
                {
                    action = Resources.AddPropertyItemMasterGUID;                   
                    SrchCond srchCond2 = new SrchCond();
                    srchCond2.PropDefId = vltCn.PropertyManager.GetPropertyDefinitionBySystemName("Item Master GUID").Id;
                    srchCond2.PropTyp = PropertySearchType.SingleProperty;
                    srchCond2.SrchOper = (long)SearchOperator.Equals;
                    srchCond2.SrchRule = SearchRuleType.Must;
                    srchCond2.SrchTxt = ceGuid;
                    SrchConds.Add(srchCond2);
                }
                action = $"Search for custom entity with GUID={ceGuid} or Name={ceName} ";
                string piBookmark = string.Empty;
                SrchStatus status = null;
                // Only the first page of results is read, since the bookmark is not used for
                // paging.
                CustEnt[] ces = vltCn.WebServiceManager.CustomEntityService.FindCustomEntitiesBySearchConditions(SrchConds.ToArray(), null, ref piBookmark, out status);
                if (ces != null && ces.Any())
                {
                    // If several entities match, the first one returned by the server is used.
                    ce = ces[0];                    
                }
            }
            catch (Exception exc) { throw new Exception(AdminMaster.GetExceptionMessage(exc, action, MethodBase.GetCurrentMethod())); }
            return ce != null;
        }
        #endregion methodsstatic
    }
}
