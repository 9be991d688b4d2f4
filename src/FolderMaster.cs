using System;

namespace Ixsato.EVVETIA.Common4VLT
{
	using Autodesk.Connectivity.WebServices;
	using Autodesk.DataManagement.Client.Framework.Currency;
	using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;

	/// <summary>
	/// Nějaké metody k hnedlení s hledáním či vytvářením složek
	/// pozor pokud se zadává kompletní cesta tak se musí na prvním pozici ještě doplnit „$“ neboli pro složku projektů /Projects se zadává „$/Projects“
	/// </summary>
	public class FolderMaster
	{
		/// <summary>
		/// Zjistí existenci zadaného adresáře, pokud snenajde tak ho vytvoře
		/// </summary>
		/// <param name="oDocSvc">parametr, který slouží jako parametr vetsiny folder akcí z API </param>
		/// <param name="sVaultFolder">Cilova složka deklarováná jako string</param>
		[Obsolete("preferovat variantu s VltCn - ta ošetřuje i platnost názvu složky")]
		public static long FolderAvailable(DocumentService oDocSvc, string sVaultFolder)
		{
			long ret = 0;
			string s = sVaultFolder.EndsWith("/") ? sVaultFolder : sVaultFolder + "/";
			try
			{
				ret = oDocSvc.GetFolderByPath(sVaultFolder).Id;
				return ret;
			}
			catch
			{
			}

			int x = 1;
			int y = s.IndexOf("/", x + 1);
			ret = oDocSvc.GetFolderRoot().Id;
			while (y > 0)
			{
				try
				{
					ret = oDocSvc.GetFolderByPath(s.Substring(0, y)).Id;
				}
				catch
				{
					ret = oDocSvc.AddFolder(s.Substring(x + 1, y - x - 1), ret, false).Id;
				}
				x = y;
				y = s.IndexOf("/", x + 1);
			}

			return ret;
		}

		/// <summary>
		/// Zjistí existenci zadaného adresáře, pokud snenajde tak ho vytvoře
		/// </summary>
		/// <param name="vltCn">Vaultí konexe</param>
		/// <param name="fullName">The full name.</param>
		/// <param name="libraryFolder">Zda složka nově vytvořená přímo pod kořenem má být knihovní.</param>
		public static Folder FolderAvailable(Connection vltCn, string fullName, bool libraryFolder = false)
		{
			Folder ret = null;
			string s = fullName.EndsWith("/") ? fullName : fullName + "/";
			try
			{
				ret = vltCn.WebServiceManager.DocumentService.GetFolderByPath(fullName);
				return ret;
			}
			catch
			{
				//není třeba dělat nic. Podadresáře se vytvoří v cyklu níže.
			}

			int x = 1;
			int y = s.IndexOf("/", x + 1);
			ret = vltCn.WebServiceManager.DocumentService.GetFolderRoot();
			var root = ret.Id;

			while (y > 0)
			{
				try
				{
					ret = vltCn.WebServiceManager.DocumentService.GetFolderByPath(s.Substring(0, y));
				}
				catch
				{
					string folderName = s.Substring(x + 1, y - x - 1);
					string suggestion;
					ValidateNameErrorCode vnec = vltCn.FolderManager.ValidateFolderName(folderName, out suggestion);
					if (vnec != 0)
					{
						throw new Exception(string.Format(Properties.Resources.FolderNameDoesNotMeetVaultRulesForFolderNamesConsiderChange, folderName, vnec, suggestion));
					}

					var isLib = ret.IsLib;
					if (ret.Id == root)
						isLib = libraryFolder;

					ret = vltCn.WebServiceManager.DocumentService.AddFolder(folderName, ret.Id, isLib);
				}
				x = y;
				y = s.IndexOf("/", x + 1);
			}
			return ret;
		}

		/// <summary>
		/// Ověření, zda zadaná cesta ve Vaultu existuje
		/// </summary>
		/// <param name="docSvc">parametr DocumentService</param>
		/// <param name="folderPath">parametr s cestou složky</param>
		/// <param name="folder">out parameter for the existing folder, otherwise null</param>
		/// <returns>Zda složka existuje</returns>
		public static bool FolderExists(DocumentService docSvc, string folderPath, out Folder folder)
		{
			folder = null;
			try
			{
				folder = docSvc.GetFolderByPath(folderPath);
				return true;
			}
			catch
			{
				// Folder does not exists.
			}

			return false;
		}
	}
}
