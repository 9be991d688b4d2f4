using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixsato.EVVETIA.Common4VLT
{
	using Autodesk.Connectivity.WebServices;
	using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
	using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;

	/// <summary>
	/// Třída pro sledování nastavení Flags pro: 
	/// - kategorie souborů a položek
	/// - životní cykly položek a souborů
	/// - životní cykly revizí a verzí
	/// Je předpokládán odlišný význam jednotlivých flagů pro každý parametr.
	/// </summary>
	public class Flags
	{
		private Connection mVaultConnection;
		private List<LfCycState> mVltLfCycStates;
		private IEnumerable<LfCycDef> mVltLfCycDefs;

		/// <summary>
		/// Konstruktor třídy Flags
		/// </summary>
		/// <param name="vaultConnection">Vaultí konexe</param>
		public Flags(Connection vaultConnection)
		{
			VaultConnection = vaultConnection;
			LoadDefinitions();
		}

		private void LoadDefinitions()
		{
			VltLfCycDefs = VaultConnection.WebServiceManager.LifeCycleService.GetAllLifeCycleDefinitions();

			//dohledat všechny definované stavy v životních cyklech
			this.VltLfCycStates = new List<LfCycState>();
            foreach (LfCycDef lfCyc in VltLfCycDefs)
			{
				LfCycState[] lfCycStates = lfCyc.StateArray;
				if (lfCycStates == null) { continue; }
				foreach (LfCycState lfCycState in lfCycStates)
				{
					if (! (VltLfCycStates.Exists(itm => itm.Id == lfCycState.Id)))
					{
						VltLfCycStates.Add(lfCycState);
					}
				}
			}
		}

		/// <summary>
		/// Zjistit, zda kategorie obsahuje zvolený flag
		/// </summary>
		/// <param name="catId">ID konkrétní kategorie</param>
		/// <param name="qryFlag">Hledaný příznak</param>
        /// <returns><c>true</c> if the specified qry flag has flag; otherwise, <c>false</c>.</returns>
		/// <exception cref="System.Exception">Nevalidní catId: + catId</exception>
		public bool HasFlag(long catId, CategoryFlags qryFlag)
		{
			if (!(catId > 0))
			{
                throw new Exception(MyResources.NotValidCatIdEquals + catId);
			}
			//ziskat kategorii odpovídajicí kategorii souboru/polozky
			EntityCategory cat = VaultConnection.CategoryManager.FindCategory(catId);
			if (cat == null)
			{
                throw new Exception(MyResources.CatIdNotFoundInVault + catId);
			}

			//zjistit zda vyhledavany flag je v kategorii priradny
			int iResult = 0;
			int iCatFlagsCountSum = 0;
			foreach (CategoryFlags categoryFlag in Enum.GetValues(typeof (CategoryFlags)))
			{
				if (cat.Description.Contains(MyResources.ClmApiArkVlFlagLeftQuote + categoryFlag + MyResources.ClmApiArkVlFlagRightQuote))
				{
					iCatFlagsCountSum += (int) categoryFlag;
					if (Enums.IsSet(categoryFlag, qryFlag))
					{
						iResult += (int) categoryFlag;
					}
				}
			}
			if ((qryFlag == 0) && (iCatFlagsCountSum > 0))
			{
				iResult = -1;
			}
			return iResult == (int) qryFlag;
		}


		/// <summary>
		/// Zjistit, zda daný lifecycle obsahuje dfinovaný flag.
		/// </summary>
		/// <param name="lfCycStateId">ID lifecycle stavu</param>
		/// <param name="qryFlag">Flag pro udělení na dotaz</param>
		/// <returns><c>true</c> if the specified qry flag has flag; otherwise, <c>false</c>.</returns>
		public bool HasFlag(long lfCycStateId, LfCycStateFlags qryFlag)
		{
			if (!(lfCycStateId > 0))
			{
                throw new Exception(MyResources.NotValidLifecycleStateIdEquals + lfCycStateId);
			}
			//dohledat obsah flagu
			LfCycState lfCycState = VltLfCycStates.FirstOrDefault(itm => itm.Id == lfCycStateId);
			if (lfCycState == null)
			{
                throw new Exception(MyResources.LifecycleStateIdNotFoundInVault + lfCycStateId);
			}

			//zjistit zda vyhledavany flag je v kategorii priradny
			int iResult = 0;
			int iLifecycleStateFlagsCountSum = 0;
			foreach (LfCycStateFlags lifecycleStateFlag in Enum.GetValues(typeof (LfCycStateFlags)))
			{
				if (lfCycState.Descr.Contains(MyResources.ClmApiArkVlFlagLeftQuote + lifecycleStateFlag + MyResources.ClmApiArkVlFlagRightQuote))
				{
					iLifecycleStateFlagsCountSum += (int) lifecycleStateFlag;
					if (Enums.IsSet(lifecycleStateFlag, qryFlag))
					{
						iResult += (int) lifecycleStateFlag;
					}
				}
			}
			if ((qryFlag == 0) && (iLifecycleStateFlagsCountSum > 0))
			{
				iResult = -1;
			}

			return iResult == (int) qryFlag;
		}

		/// <summary>
		/// Zjistit, zda daný lifecycle obsahuje dfinovaný flag.
		/// </summary>
		/// <param name="lfCycleId">ID lifecycle</param>
		/// <param name="qryFlag">Flag pro udělení na dotaz</param>
		/// <returns><c>true</c> if the specified qry flag has flag; otherwise, <c>false</c>.</returns>
		public bool HasFlag(long lfCycleId, LfCycleFlags qryFlag)
		{
			LfCycDef lfCycDef = GetLfCycDefById(lfCycleId);

			//zjistit zda vyhledavany flag je v kategorii priradny
			int iResult = 0;
			int iLifecycleFlagsCountSum = 0;
			foreach (LfCycleFlags lifecycleFlag in Enum.GetValues(typeof (LfCycleFlags)))
			{
				if (lfCycDef.Descr.Contains(MyResources.ClmApiArkVlFlagLeftQuote + lifecycleFlag + MyResources.ClmApiArkVlFlagRightQuote))
				{
					iLifecycleFlagsCountSum += (int) lifecycleFlag;
					if (Enums.IsSet(lifecycleFlag, qryFlag))
					{
						iResult += (int) lifecycleFlag;
					}
				}
			}
			if ((qryFlag == 0) && (iLifecycleFlagsCountSum > 0))
			{
				iResult = -1;
			}

			return iResult == (int) qryFlag;
		}

		/// <summary>
		/// Metoda pro získání všech kategorií podle Flagů
		/// </summary>
		/// <param name="classId">The class id.</param>
		/// <param name="qryFlag">Hledaný příznak</param>
        /// <returns>IEnumerable&lt;EntityCategory&gt;.</returns>
		public IEnumerable<EntityCategory> GetCatsByClassIdAndCatFlag(Enums.ClassIds classId, CategoryFlags qryFlag)
		{
			//1. všechny kat pro třídu
			List<EntityCategory> validCats = new List<EntityCategory>();
			EntityCategoryList catList = VaultConnection.CategoryManager.GetAvailableCategories(classId.ToString());
			foreach (EntityCategory entityCategory in catList)
			{
				//jen kategorie s daným flagem
				if (HasFlag(entityCategory.ID, qryFlag))
				{
					validCats.Add(entityCategory);
				}
			}
			return validCats;
		}

		/// <summary>
		/// Zjištění, zda nějaký ze stavů v předaném LfCycleDef obsahuje daný flag
		/// </summary>
		/// <param name="lfCycleId">Id požadovaného LfCycleDef</param>
		/// <param name="qryFlag">	Hledaný příznak zvoleného LfCycStateFlags</param>
		public bool AnyStateInLfCycDefContainsFlag(long lfCycleId, LfCycStateFlags qryFlag)
		{
			LfCycDef lfCycDef = GetLfCycDefById(lfCycleId);

			if (lfCycDef.StateArray != null && lfCycDef.StateArray.Any())
			{
				foreach (LfCycState lfCycState in lfCycDef.StateArray)
				{
					//pro každý stav zjistit zda obsahuje hledaný flag
					if (HasFlag(lfCycState.Id, qryFlag))
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Dotaz zda zvolená kategorie je nastavena jako nákupovaná
		/// </summary>
		/// <param name="categoryId">Id dotazované kategorie</param>
		/// <returns><c>true</c> if [is category purchased and order helper] [the specified is purchased and order helper]; otherwise, <c>false</c>.</returns>
		public bool CatIsPurchased(long categoryId)
		{
			return HasFlag(categoryId, CategoryFlags.PURCH);
		}

		/// <summary>
		/// Metoda pro vracení LfCycleDef
		/// </summary>
		/// <param name="lfCycleId">Id požadovaného LfCycleDef</param>
		/// <returns></returns>
		/// <exception cref="System.Exception">
		/// </exception>
		private LfCycDef GetLfCycDefById(long lfCycleId)
		{
			LfCycDef lfCycDef = null;
			if (!(lfCycleId > 0))
			{
                throw new Exception(MyResources.NotValidLifecycleDefinitionId + lfCycleId);
			}

			lfCycDef = VltLfCycDefs.FirstOrDefault(lcd => lcd.Id == lfCycleId);

			if (lfCycDef == null)
			{
                throw new Exception(MyResources.LifecycleDefinitionWithId + lfCycleId + MyResources.NotFoundInVault);
			}
			return lfCycDef;
		}

		private Connection VaultConnection
		{
			get { return mVaultConnection; }
			set { mVaultConnection = value; }
		}

		private List<LfCycState> VltLfCycStates
		{
			get { return mVltLfCycStates; }
			set { mVltLfCycStates = value; }
		}

		private IEnumerable<LfCycDef> VltLfCycDefs
		{
			get { return mVltLfCycDefs; }
			set { mVltLfCycDefs = value; }
		}


		/// <summary>
		/// Flagy jednotlivých cyklů v systému. Pomocí těchto flagů lze nedefinovat chykvání kategorií položek a souborů
		/// </summary>
		public enum CategoryFlags
		{
			/// <summary>
			/// Flag zajišťující možnost vypsání standardního seznamu, někdy podstatný, aby nebyl hozen NullPointer ve vykonaných akcích
			/// </summary>
			NoFlag = 0,

			/// <summary>
			/// Tato kategorie je určen na nákup, je možné použít pro různé výpisy...
			/// </summary>
			PURCH = 1,

			/// <summary>
			/// Tato kategorie je určen pro prodej, je možné použít pro různé výpisy...
			/// </summary>
			MFG = 2,

			/// <summary>
			/// Flag sloužicí pro kontrolu kde je kontrolováno plnění pravidel Revize a verze, které jsou kde v Autodesku problematické
			/// </summary>
			ITEMFILEREV = 4,

			/// <summary>
			/// Položky s touto kategorii nelze přiřadit jako asociaci AIASC (neaplikuje se na AF) 
			/// </summary>
			NOTALLOWEDASITEMASSOC = 8,

			/// <summary>
			/// Položky s touto kategorii nelze přiřadit jako Attachment AITTMT (neaplikuje se na AF)
			/// </summary>
			NOTALLOWEDASITEMATTMT = 16,

			/// <summary>
			/// CO s položkami s touto kategorií nelze přiřadit položku jako asociaci ItemAssoc
			/// </summary>
			NOTALLOWEDASCOITEMASSOC = 32,

			/// <summary>
			/// CO s souborem s touto kategorií nelze přiřadit soubor jako asociaci AF
			/// </summary>
			NOTALLOWEDASCOFILEASSOC = 64,

			/// <summary>
			/// K souborům s touto kategorii lze přidružit položky bez ohledu na lifecyclepolicy
			/// </summary>
			IGNOREFILEITEMASSOCPOLICY = 128,

			/// <summary>
			/// Kategorie, kterým neprohledávat bom (použije se i na dalších místech.
			/// </summary>
			NOBOM = 256,

			/// <summary>
			/// Kategorie, kterým se nebere v potaz LifecyclePolicy
			/// </summary>
			IGNOREPOLICY = 512
		}

		/// <summary>
		/// Definovatelné flagy na konkrétní stavy v životních cyklech
		/// </summary>
		public enum LfCycStateFlags
		{
			/// <summary>
			/// Flag zajišťující možnost vypsání standardního seznamu, někdy podstatný, aby nebyl hozen NullPointer ve vykonaných akcích.
			/// </summary>
			NoFlag = 0,

			/// <summary>
			/// Stav označující položky nebo soubory jako rozpracované, pokud se položka nebo soubor nachází v tomto stavu, přeskakuje se kontrola AssocFiles u položek.
			/// </summary>
			WIP = 1,

			/// <summary>
			/// Stav označující položky nebo soubory jako neaktuální, pokud se položka nebo soubor nachází v tomto stavu, přeskakuje se kontrola AssocFiles u položek.
			/// </summary>
			INREV = 2
		}

		/// <summary>
		/// Definovatelné flagy pro životní cykly položek a souborů 
		/// </summary>
		public enum LfCycleFlags
		{
			/// <summary>
			/// Flag zajišťující možnost vypsání standardního seznamu, někdy podstatný, aby nebyl hozen NullPointer ve vykonaných akcích
			/// </summary>
			NoFlag = 0,
		}
	}
}
