/*
 * Holds one status calculation type, starting at Default, and turns it into display text. ToString
 * returns the enum member name for any value other than Default.
 */
using System.Xml.Serialization;
using System.Security.Cryptography;

using VDF = Autodesk.DataManagement.Client.Framework;
using Microsoft.Win32;

namespace Ixsato.EVVETIA.Common4VLT
{
    internal class StatusCalculationTypeItem
    {
        private Enums.EclmStatusCalculationType _calculationType;

        public StatusCalculationTypeItem()
        {
            // Starting at Default means ToString gives the fallback text until a caller sets
            // another type.
            CalculationType = Ixsato.EVVETIA.Common4VLT.Enums.EclmStatusCalculationType.Default;
        }

        internal Enums.EclmStatusCalculationType CalculationType
        {
            get
            {
                return _calculationType;
            }
            set
            {
                _calculationType = value;
            }
        }

        public override string ToString()
        {
            string res = b.a.dj.bqq();
            // Only a non-Default value replaces the fallback text with its enum member name.
            if (CalculationType != Ixsato.EVVETIA.Common4VLT.Enums.EclmStatusCalculationType.Default)
            {
                res = CalculationType.ToString();
            }
            return res;
        }
    }
}
