/*
 * Shared separator texts and the product name, which is read from the resources' About_Product
 * entry.
 */
using Ixsato.EVVETIA.Common4VLT.Properties;

namespace Ixsato.EVVETIA.Common4VLT
{
	public static class Constants
	{
		public const string DOT = ".";
		public const string DASH = "-";
		public const string CRLF = "\r\n";
		public static string ProductName => Resources.About_Product;
	}
}
