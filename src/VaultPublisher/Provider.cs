/*
 * Late-bound access to a publisher configuration provider kept in a separate assembly under the
 * common application data folder. The provider is loaded on first use, created with this object's
 * Vault connection, cached in publisherConfigProvider, and its methods are called by reflection
 * with the argument lists shown. Failures are rethrown as a new Exception whose message comes from
 * AdminMaster.GetExceptionMessage and names the step held in the function variable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Autodesk.Connectivity.JobProcessor.Extensibility;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;

namespace Ixsato.EVVETIA.Common4VLT.VaultPublisher
{
	public class Provider
	{
		private Connection Cn { get; set; }
		private object publisherConfigProvider = null;

		public Provider(Connection vltCn)
		{
			Cn = vltCn;
		}

		public static string VpcDllFfn => Path.Combine(
			Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
			Globals.PublisherConfigDll);

		public List<IJob> GetPublisherJobsByEntityAndConfigNames(IEntity sourceEntity, List<string> configNames)
		{
			List<IJob> jobs = new List<IJob>();
			string function = Globals.UnSet;

			try
			{
				function = "<GetPublisherCfgProvider>";
				// If the provider type was not found the cached value is null, so this call throws
				// inside the try and is reported under the <GetPublisherCfgProvider> step.
				Type t = GetPublisherCfgProvider().GetType();

				function = "GetPublisherJobsByEntityAndConfigNames";
				object response = t.InvokeMember("GetPublisherJobsByEntityAndConfigNames",
					System.Reflection.BindingFlags.InvokeMethod |
					System.Reflection.BindingFlags.Public |
					System.Reflection.BindingFlags.Instance |
					System.Reflection.BindingFlags.ExactBinding,
					null,
					GetPublisherCfgProvider(),
					new object[]
					{
						sourceEntity,
						configNames
					});

				if (response != null)
				{
					// A null response or one of another type both end as an empty list.
					jobs = response as List<IJob>;
					if (jobs == null) jobs = new List<IJob>();
				}
			}
			catch (Exception e)
			{
				// InvokeMember wraps exceptions thrown by the called method in
				// TargetInvocationException, so the inner exception is reported when there is one.
				throw new Exception(AdminMaster.GetExceptionMessage(e.InnerException != null ? e.InnerException : e, function, null));
			}

			return jobs;
		}

		public void ShowConfigDialog(string vaultEntityClassID = "")
		{
			string function = Globals.UnSet;

			try
			{
				function = "<GetPublisherCfgProvider>";
				Type t = GetPublisherCfgProvider().GetType();

				function = "<ShowConfigDialog>";
				t.InvokeMember("ShowConfigDialog",
					System.Reflection.BindingFlags.InvokeMethod |
					System.Reflection.BindingFlags.Public |
					System.Reflection.BindingFlags.Instance |
					System.Reflection.BindingFlags.ExactBinding,
					null,
					GetPublisherCfgProvider(),
					new object[]
					{
						vaultEntityClassID
					});
			}
			catch (Exception e)
			{
				throw new Exception(AdminMaster.GetExceptionMessage(e, function, System.Reflection.MethodBase.GetCurrentMethod()));
			}
		}

		private object GetPublisherCfgProvider()
		{
			if (publisherConfigProvider == null)
			{ publisherConfigProvider = LoadPublisherConfigProvider(); }

			return publisherConfigProvider;
		}

		private object LoadPublisherConfigProvider()
		{
			object provider = null;

			if (!File.Exists(VpcDllFfn))
			{ throw new Exception($"{Globals.General_Error_NoPublisherConfigDll} [{VpcDllFfn}] ({Environment.MachineName})"); }

			Assembly assm = Assembly.LoadFrom(VpcDllFfn);
			// The type name is matched ignoring case, and the type must be public to be created;
			// otherwise null is returned.
			Type t = assm.GetType(Globals.PublisherConfigProviderFullName, false, true);
			if (t != null && t.IsPublic)
			{ provider = Activator.CreateInstance(assm.GetType(t.ToString()), new object[] { Cn }); }

			return provider;
		}
	}
}
