using System;
using System.Collections.Generic;
using Ixsato.EVVETIA.Common4VLT.Properties;

namespace Ixsato.EVVETIA.Common4VLT.VaultTools
{
    /// <summary>
    /// Service is a helper of client activities
    /// </summary>
    public class Restrictions
    {
        #region Properties

        /// <summary>
        /// Connection to the databases.
        /// </summary>
        /// <returns>Connection</returns>
        internal Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection VltCn { get; private set; }

        internal object cstCn { get; private set; }

        /// <summary>
        /// Gets the path of the restrictions assembly in the common application data folder.
        /// </summary>
        /// <returns>Path + DLL</returns>
        internal static string RestrictionsClient
        {
            get
            {
                // The assembly is expected directly in the common application data folder, shared
                // by all users of the machine.
                return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Resources.RestrictionsDLL);
            }
        }

        #endregion Properties

        /// <summary>
        /// Controls if the user has any restrictions on changing item status or lifecycle state.
        /// </summary>
        /// <param name="vltCn">VaultTools.Connection.</param>
        /// <param name="entities">The entities list.</param>
        /// <returns>IEnumerable&lt;ResultItem&gt;.</returns>
        public static IEnumerable<Forms.ResultItem> GetStaticRestrictions(Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection vltCn, IEnumerable<Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.IEntity> entities)
        {
            string functionName = Resources.Function_CustomerIsValid;
            List<Forms.ResultItem> results = new List<Forms.ResultItem>();
            var resultsSeenByEntity = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                // functionName is updated before each step so the error message names the step
                // that failed.
                functionName = Resources.Function_DLLLoad;
                // LoadDLL returns null when the type is missing or not public, so GetType below
                // throws a NullReferenceException that is reported as an error for the load step.
                var cstCn = LoadDLL(vltCn);

                Type cstCnType = cstCn.GetType();

                functionName = Resources.Function_CustomerIsStatusRestricted;
                // ExactBinding requires the plug-in method to take a parameter whose type matches
                // the argument's runtime type exactly. A return value that is not an IEnumerable
                // of objects becomes null and gives no results.
                var restrictionItems = cstCnType.InvokeMember(Resources.Function_CIStatusRestricted, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.ExactBinding, null, cstCn, new object[] { entities }) as IEnumerable<object>;

                if (restrictionItems != null)
                {
                    foreach (var restrictionItem in restrictionItems)
                    {
                        Forms.ResultItem itemResult = MapCustomerResultItem(restrictionItem);
                        // Only the first result per entity name is kept, compared ignoring case.
                        // Results with a null or empty name are dropped, so a plug-in that never
                        // sets the name yields an empty list.
                        if (!string.IsNullOrEmpty(itemResult.EntitityName)
                            && resultsSeenByEntity.Add(itemResult.EntitityName))
                        {
                            results.Add(itemResult);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reflection wraps exceptions thrown inside the plug-in in a
                // TargetInvocationException, so the inner exception is reported when present. Any
                // failure replaces all results gathered so far with this single error item.
                results.Add(new Forms.ResultItem(Resources.Error, AdminMaster.GetExceptionMessage(ex.InnerException ?? ex, functionName, System.Reflection.MethodBase.GetCurrentMethod()), Enums.Result.Error, null));
            }
            return results;
        }

        /// <summary>
        /// Maps a customer DLL result item to the common VaultTools result item.
        /// </summary>
        /// <param name="restrictionItem">The customer DLL restriction item.</param>
        /// <returns>The mapped result item.</returns>
        private static Forms.ResultItem MapCustomerResultItem(object restrictionItem)
        {
            Forms.ResultItem resultItem = new Forms.ResultItem();

            var restrictionItemType = restrictionItem.GetType();
            var resultItemType = typeof(Forms.ResultItem);

            // Copies values by property name only. Plug-in properties with no writable property of
            // the same name on ResultItem are skipped, and a type mismatch throws.
            foreach (var restrictionProperty in restrictionItemType.GetProperties())
            {
                var resultProperty = resultItemType.GetProperty(restrictionProperty.Name);
                if (resultProperty != null && resultProperty.CanWrite)
                {
                    resultProperty.SetValue(resultItem, restrictionProperty.GetValue(restrictionItem));
                }
            }

            return resultItem;
        }

        /// <summary>
        /// Loads the customer restrictions DLL and creates a connection.
        /// </summary>
        /// <param name="vltCn">VaultTools.Connection.</param>
        /// <returns>CstCn.</returns>
        private static object LoadDLL(object vltCn)
        {
            object cstCn = null;

            // Check if the DLL exist
            if (!System.IO.File.Exists(RestrictionsClient))
            {
                throw new Exception(RestrictionsClient + Resources.Error_FileDoesNotExist);
            }

            // Load DLL
            System.Reflection.Assembly dll = System.Reflection.Assembly.LoadFrom(RestrictionsClient);

            // Create the restrictions connection from the DLL
            Type cstCnType = dll.GetType(Resources.Restrictions_TypeName, false, true);

            if (null != cstCnType && cstCnType.IsPublic)
            {
                // The plug-in type needs a public constructor taking the Vault connection.
                cstCn = Activator.CreateInstance(dll.GetType(cstCnType.ToString()), new object[] { vltCn });
            }

            return cstCn;
        }
    }
}
