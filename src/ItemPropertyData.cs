/*
 * Holds the values gathered for one item: number, category, title, description, unit, revision, a
 * state id, a map from property definitions to values and an Item reference. Every property reads
 * and writes its backing field directly. The constructor fills defaults that ToString depends on,
 * and ToString renders the data as a multi-line text dump that leaves out unset optional entries.
 */
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;
using System.Collections.Generic;
using System.Text;

namespace Ixsato.EVVETIA.Common4VLT
{
    public class ItemPropertyData
    {
        private string _Nummer;
        private Cat _Category;
        private string _Titel;
        private string _Beschreibung;
        private UnitOfMeasure _Einheit;
        private string _Revision;
        private long _Lebenslaufstatus;
        private Dictionary<PropertyDefinition, object> _PropwVal;
        private Item _Artikel;

        /// <summary>
        /// Title and Description start empty rather than null, and LfCycStateId starts at -1, which
        /// ToString reads as unset. PropVals starts as an empty dictionary. Uom, Revision and _Item
        /// stay null until assigned.
        /// </summary>
        public ItemPropertyData(string itemNumber = "", Cat category = null)
        {
            Number = itemNumber;
            Category = category;
            Title = string.Empty;
            Description = string.Empty;
            LfCycStateId = -1;
            PropVals = new Dictionary<PropertyDefinition, object>();
        }

        public string Number { get => _Nummer; set => _Nummer = value; }
        public Cat Category { get => _Category; set => _Category = value; }
        public string Title { get => _Titel; set => _Titel = value; }
        public string Description { get => _Beschreibung; set => _Beschreibung = value; }
        public UnitOfMeasure Uom { get => _Einheit; set => _Einheit = value; }
        public string Revision { get => _Revision; set => _Revision = value; }
        public long LfCycStateId { get => _Lebenslaufstatus; set => _Lebenslaufstatus = value; }
        /// <summary>
        /// ToString reads Count on this dictionary without a null check, so it expects a non-null
        /// value here.
        /// </summary>
        public Dictionary<PropertyDefinition, object> PropVals { get => _PropwVal; set => _PropwVal = value; }
        public Item _Item { get => _Artikel; set => _Artikel = value; }

        /// <summary>
        /// Every line is prefixed with CRLF, so the text begins with a line break. For number "100"
        /// with no category and two property values, the output holds the Nummer, Titel and
        /// Beschreibung lines, a count line showing 2, and two name/value lines.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("\r\n Nummer:  {0}", Number);
            if (Category != null) sb.AppendFormat("\r\n Category:  {0}", Category.Name);
            sb.AppendFormat("\r\n Titel:  {0}", Title);
            sb.AppendFormat("\r\n Beschreibung:  {0}", Description);
            if (Uom != null) sb.AppendFormat("\r\n Einheit:  {0},  {1}", Uom.Abbr, Uom.UnitName);
            if (Revision != null) sb.AppendFormat("\r\n Revision:  {0}", Revision);
            // The constructor's -1 marks no state, so only ids of zero or above are printed.
            if (LfCycStateId > -1) sb.AppendFormat("\r\n Lebenslaufstatus:  {0}", LfCycStateId);
            sb.AppendFormat("\r\n Anz. Eigenschaften gesetzt:  {0}", PropVals.Count);
            foreach (KeyValuePair<PropertyDefinition, object> kvp in PropVals)
            {
                // Each value is formatted by its own ToString, and a null value prints as empty
                // text.
                sb.AppendFormat("\r\n {0}:  {1}", kvp.Key.DisplayName, kvp.Value);
            }

            return sb.ToString();
        }
    }
}
