using Ixsato.EVVETIA.Common4VLT.Forms;
using Autodesk.Connectivity.WebServices;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Ixsato.EVVETIA.Common4VLT
{
    /// <summary>
    /// Collects restriction messages keyed by a name and lets an administrator waive them in a
    /// dialog.
    /// </summary>
    public class Restrictions
    {
        /// <summary>
        /// Metoda, která přidá k restrikcím které vzniknou avšak bude potřeba udělat změny spojené s právy
        /// </summary>
        /// <param name="resultList"></param>
        /// <param name="key"></param>
        /// <param name="msg"></param>
        /// <param name="delimiter"></param>
        public static void AddToResultList(ref Dictionary<string, string> resultList, string key, string msg, string delimiter = "; ")
        {
            // Messages for an existing key are joined with the delimiter, so "a" then "b" gives
            // "a; b". A message the key already holds is not added again.
            if (resultList.ContainsKey(key))
            {
                if (!resultList[key].Split(new[] { delimiter }, StringSplitOptions.None).Contains(msg))
                {
                    resultList[key] += delimiter + msg;
                }
            }
            else
            {
                // A key seen for the first time takes the message as it is, with no delimiter
                // added.
                resultList.Add(key, msg);
            }
        }

        /// <summary>
        /// Adds one key and message pair with the same joining rule as above.
        /// </summary>
        public static void AddToResultList(ref Dictionary<string, string> resultList, KeyValuePair<string, string> kvp, string delimiter = "; ")
        {
            AddToResultList(ref resultList, kvp.Key, kvp.Value, delimiter);
        }

        /// <summary>
        /// Merges every entry of another list, one entry at a time, with the same joining rule.
        /// </summary>
        public static void AddToResultList(ref Dictionary<string, string> resultList, Dictionary<string, string> listToAdd, string delimiter = "; ")
        {
            foreach (var kvp in listToAdd)
            {
                AddToResultList(ref resultList, kvp.Key, kvp.Value, delimiter);
            }
        }

        /// <summary>
        /// Pokud jsou restrikce a uživatel je Administrátor, budou se zobrazovat jako dialogové okýnko a uživatel se muže rozhodnout, že restrikce přeskočí
        /// </summary>
        /// <param name="restrList"></param>
        /// <param name="userIsAdmin"></param>
        /// <param name="caption"></param>
        /// <param name="description"></param>
        /// <param name="parentForm"></param>
        /// <returns></returns>
        public static Dictionary<string, string> GetAdminDialogResultRestrictions(Dictionary<string, string> restrList, bool userIsAdmin = false, string caption = null, string description = null,
            Form? parentForm = null)
        {
            if (restrList == null || restrList.Count < 0)
            {
                restrList = new Dictionary<string, string>();
            }

            // The dialog is shown only to administrators and only when there is at least one
            // restriction; otherwise the list is returned unchanged.
            if (userIsAdmin == true && restrList.Any())
            {
                // Blank or whitespace captions and descriptions fall back to the resource texts.
                if (string.IsNullOrWhiteSpace(caption))
                {
                    caption = Properties.Resources.AdministratorWarning;
                }

                if (string.IsNullOrWhiteSpace(description))
                {
                    description = Properties.Resources.Restrictions_NonAdminUserWouldNotBeAllowedToFinishTheOperation;
                }

                // The dialog is disposed when it closes, whichever branch shows it.
                using (RestrictionsResultForm restrictionsResultForm = new(caption, description, restrList))
                {
                    // Without a parent form the dialog is shown with no explicit owner.
                    if (parentForm is null)
                    {
                        if (restrictionsResultForm.ShowDialog() == DialogResult.Ignore)
                        {
                            // Confirming the dialog clears the list, so the caller sees no
                            // restrictions and goes on; any other result keeps them all.
                            restrList.Clear();
                        }
                    }
                    else
                    {
                        if (restrictionsResultForm.ShowDialog(parentForm) == DialogResult.Ignore)
                        {
                            restrList.Clear();
                        }
                    }
                }
            }

            // The same dictionary instance is returned and may have been cleared in place.
            return restrList;
        }

        /// <summary>
        /// Pokud jsou restrikce a uživatel je Administrátor, budou se zobrazovat jako dialogové okýnko a uživatel se muže rozhodnout, že restrikce přeskočí
        /// </summary>
        /// <param name="e"></param>
        /// <param name="restrList"></param>
        /// <param name="userIsAdmin"></param>
        /// <param name="caption"></param>
        /// <param name="description"></param>
        [Obsolete("Použij GetAdminDialogResultRestrictions a restrikce vytvoř přímo v assembly pluginu", true)]
        public static void AddRestrictions(WebServiceCommandEventArgs e, Dictionary<string, string> restrList, bool userIsAdmin = false, string caption = null, string description = null)
        {
        }
    }
}
