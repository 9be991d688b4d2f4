/*
 * Reads and writes a licence string kept as a Vault system option, and builds a workgroup name
 * from the local replication workgroup's fields.
 */
using System.Reflection;
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;

namespace Ixsato.EVVETIA.Common4VLT.Utilities
{
	public class License
	{
		public static string GetCentralLic(Connection vltCn, Assembly productAssembly)
		{ return vltCn.WebServiceManager.KnowledgeVaultService.GetSystemOption(KeyID(productAssembly)); }

		private static string KeyID(Assembly assm)
		{
			System.Diagnostics.FileVersionInfo fileVersionInfo =
				System.Diagnostics.FileVersionInfo.GetVersionInfo(assm.Location);

			// The option key joins the assembly name and file major version, so assembly "Foo"
			// with file version 3.2 gives "FooV3".
			return string.Format("{0}V{1}", assm.GetName().Name, fileVersionInfo.FileMajorPart);
		}

		public static string GetWkgrpName(Connection vltCn)
		{
			Wkgrp WkGrp = vltCn.WebServiceManager.ReplicationService.GetLocalWorkgroup();
			return (WkGrp.DbServer + WkGrp.Descr + WkGrp.Id + WkGrp.Label);
		}

		public static void SetCentralLic(Connection vltCn, Assembly productAssembly, string licInfo)
		{ vltCn.WebServiceManager.KnowledgeVaultService.SetSystemOption(KeyID(productAssembly), licInfo); }
	}
}
