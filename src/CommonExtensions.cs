using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;
using System.Collections;
using System.Security.Cryptography;
using System.Net.Mail;
using System.Xml.Schema;
using System.Windows.Forms;

using System.Runtime.Serialization;

namespace Ixsato.EVVETIA.Common4VLT
{
    internal static class CommonExtensions
    {
        /// <summary>
        /// Convert an object to an array of objects.
        /// </summary>
        /// <returns>An array of 1 element containing the object on which this extensor has been called.</returns>
        public static T[] ToSingleItemArray<T>(this T me)
        {
            return new T[] { me };
        }

        /// <summary>
        /// Returns true if the sequence me is empty or null
        /// </summary>
        public static bool IsNullOrEmpty<T>(this System.Collections.Generic.IEnumerable<T> me)
        {
            // Count() walks the whole sequence when it is not a collection, so a lazy query is
            // fully enumerated just to test emptiness.
            return me == null || me.Count() == 0;
        }

        /// <summary>
        /// Returns false if the sequence me is empty or null
        /// </summary>
        public static bool HasItems<T>(this System.Collections.Generic.IEnumerable<T> me)
        {
            // Same full enumeration as IsNullOrEmpty; the result is always its negation.
            return me != null && me.Count() > 0;
        }

        /// <summary>
        /// Returns true if the sequence me is empty or null
        /// </summary>
        public static bool CurrencyIsNullOrEmpty<T>(this System.Collections.Generic.IEnumerable<T> me)
        {
            return me.IsNullOrEmpty();
        }

        /// <summary>
        /// Returns true if the sequence me is neither null nor empty
        /// </summary>
        public static bool CurrencyIsNotNullNorEmpty<T>(this System.Collections.Generic.IEnumerable<T> me)
        {
            return me.HasItems();
        }

        /// <summary>
        /// Returns ToString() if not null, otherwise empty string.
        /// </summary>
        public static string ToStringOrEmpty<T>(this T me)
        {
            if (me != null)
                return me.ToString();
            else
                return string.Empty;

        }

        /// <summary>
        /// Returns ToString() if not null, otherwise NULL string.
        /// </summary>
        public static string ToStringOrNull<T>(this T me)
        {
            // Null input returns the value of bqr() instead of null.
            if (me != null)
                return me.ToString();
            else
                return b.a.dj.bqr();
        }

        /// <summary>
        /// Returns null if the text of the object an is empty, the object an otherwise
        /// </summary>
        internal static object NullIfEmptyText(this object an)
        {
            // Any exception from ToString() is swallowed and the original object is returned
            // unchanged; a null an also lands here and yields null.
            try
            {
                if (string.IsNullOrEmpty(an.ToString()))
                    return null;
            }
            catch 
            { 
            }
            return an;

        }

        #region Enums

        /// <summary>
        /// Parses any string into the enum.
        /// </summary>
        public static T ParseEnum<T>(this string me)
        {
            // Text that is not a member name or number of T falls back to the member named by
            // bea(); if that also fails to parse, the second exception propagates.
            try
            {
                return (T)Enum.Parse(typeof(T), me);
            }
            catch
            {
                return (T)Enum.Parse(typeof(T), b.a.dj.bea());
            }
        }

        /// <summary>
        /// Removes accents
        /// </summary>
        internal static string RemoveAccents(this string str)
        {
            // FormD splits accented letters into base letter plus combining marks, e.g. "é"
            // becomes "e" followed by U+0301, and the loop drops the marks.
            string str1 = str.Normalize(NormalizationForm.FormD);
            StringBuilder Sb = new StringBuilder();
            for (int i = 0; i < str1.Length; i++)
            {
                UnicodeCategory uc = CharUnicodeInfo.GetUnicodeCategory(str1[i]);
                if (uc != UnicodeCategory.NonSpacingMark)
                {
                    Sb.Append(str1[i]);
                }
            }

            return (Sb.ToString());
        }
        #endregion


        #region Serialize/Deserialize

        /// <summary>
        /// Deserialize an XML string to T object
        /// </summary>
        public static T DeserializeXml<T>(this string me)
        {
            // Throws if T cannot be handled by XmlSerializer or the text is not valid XML for T.
            XmlSerializer xmlSerialiser = new XmlSerializer(typeof(T));
            using (StringReader reader = new StringReader(me))
            {
                return (T)xmlSerialiser.Deserialize(reader);
            }
        }

        /// <summary>
        /// Serialize T object to xml string
        /// </summary>
        public static string SerializeXml<T>(this T me)
        {
            XmlSerializer xs = new XmlSerializer(typeof(T));
            using (StringWriter writer = new StringWriter())
            {
                xs.Serialize(writer, me);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Use serialization to deep clone an object.
        /// Type needs to be serializable.
        /// </summary>
        public static T DeepClone<T>(this T me)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(T));
                // The object is written and read back through DataContractSerializer, so the copy
                // holds only members that serializer writes.
                serializer.WriteObject(ms, me);
                // Rewind so ReadObject starts at the first written byte rather than at the end of
                // the stream.
                ms.Position = 0;
                return (T)serializer.ReadObject(ms);
            }
        }
        #endregion
    }
}
