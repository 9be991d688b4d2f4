/*
 * Link prefixes, a contact label and the message box title, which reuses the product name from the
 * resources.
 */
using Ixsato.EVVETIA.Common4VLT.Properties;

namespace UiResources
{
	internal static class GeneralResources
	{
		internal const string TextBox_FolderText = "Contact";
	}

	internal static class GeneralStrings
	{
		internal const string Link_Http = "http://";
		internal const string Link_Mail = "mailto:";
		internal const string Link_MailTo = "www.ixsato.example";
		internal static string MsgBox_Title => Resources.About_Product;
	}
}
