using System;
using System.Linq;

namespace Ixsato.EVVETIA.Common4VLT
{
	using Autodesk.Connectivity.WebServices;
	using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;

	/// <summary>
	/// Třída pro kopírování složek ve Vaultu + připadně podsložek
	/// </summary>
	public class FolderCloner
	{
		private Connection mVaultConnection;
		private PropDef[] mEntityClassFolderPropDefs;
		private bool mIncludeACL;
		private int mCloneToDepth = 99; //max hloubka - aby se proschly všechny folders od zadaného
		private int mRecursionDepth = -1; //aktuální hloubka protáhnutí

		/// <summary>
		/// Konstruktor třídy pro kopírování složek
		/// </summary>
		/// <param name="vltCn">Parametr 1</param>
		/// <param name="inclACL">Parametr 2</param>
		/// <param name="cloneToDepth">Parametr 3</param>
		public FolderCloner(Connection vltCn, bool inclACL, int cloneToDepth)
		{
			VaultConnection = vltCn;
			IncludeACL = inclACL;
			mCloneToDepth = cloneToDepth > 0 ? cloneToDepth : 99; //max 0 => 99
			mRecursionDepth = -1;
		}

		/// <summary>
		/// Konstruktor třídy pro kopírování složek
		/// </summary>
		/// <param name="vltCn">Parametr 1</param>
		/// <param name="inclACL">Parametr 2</param>
		/// <param name="inclSubfolders"></param>
		public FolderCloner(Connection vltCn, bool inclACL, bool inclSubfolders)
		{
			VaultConnection = vltCn;
			IncludeACL = inclACL;
			//0 == jen sama zvolená složka bez podsložek
			mCloneToDepth = inclSubfolders ? 99 : 0;
			mRecursionDepth = -1;
		}

		/// <summary>
		/// Gets the folder property definitions.
		/// </summary>
		/// <returns>PropDef[].</returns>
		private PropDef[] GetEntClassFolderPropDefs()
		{
			if ((mEntityClassFolderPropDefs == null) ||
			    (mEntityClassFolderPropDefs.Count() == 0))
			{
				this.mEntityClassFolderPropDefs = this.VaultConnection.WebServiceManager.PropertyService
					.GetPropertyDefinitionsByEntityClassId(Enums.ClassIds.FLDR.ToString());
			}
			return mEntityClassFolderPropDefs;
		}

		/// <summary>
		/// Kopírování složky včetně podsložek a včetně ACL. 
		/// POZNÁMKA: Pro fungování kopírování ACL je nutné, ale už bohatě stačí, aby se uživateli povolil Role "Workflow Assignment". 
		/// Víc není nutné pro dostání se k ACL v API a nastavení ACL v nové podsložce.
		/// Takto je nastaveno i pro Admina, který, ačkoli má vše zakázáno, tak i tak má k ACL plný přístup (vidí je a může je nastavovat i jinde (v C# mimo API) než jen v této Clone akci.
		/// </summary>
		/// <param name="sourceFolder">Zdrojová složka</param>
		/// <param name="parentFolder">Cílový parent</param>
		/// <param name="newFolderName">Název nové složky</param>
		/// <param name="errMsg">Chybová zpráva</param>
		/// <returns></returns>
		public bool CopyFolder(Folder sourceFolder, Folder parentFolder, string newFolderName, out string errMsg)
		{
			return this.CopyFolder(sourceFolder, parentFolder, newFolderName, true, out errMsg);
		}

		/// <summary>
		/// Copy source folder to target parent folder
		/// </summary>
		/// <param name="sourceFolder">Source folder to copy</param>
		/// <param name="parentFolder">Target parent folder, will be created</param>
		/// <param name="newFolderName">New folder name, based on source folder name, or other</param>
		public bool CopyFolder(Folder sourceFolder, Folder parentFolder, string newFolderName, bool includeProperties, out string errMsg)
		{
			bool ret = false;
			errMsg = string.Empty;

			mRecursionDepth++;
			try
			{
				Folder newFolder = null;

				//для начала создаем пустую папку
				if (FolderMaster.FolderExists(this.VaultConnection.WebServiceManager.DocumentService,
					string.Format("{0}/{1}", parentFolder.FullName, newFolderName), out newFolder))
				{
					//если была найдена, то не нужно убивать все свойства
				}
				else
				{
					//на папку создаем категорию источника
					newFolder = this.VaultConnection.WebServiceManager.DocumentServiceExtensions
						.AddFolderWithCategory(newFolderName, parentFolder.Id, parentFolder.IsLib, sourceFolder.Cat.CatId);
				}

				//ACL
				if (IncludeACL && this.VaultConnection.WebServiceManager.SecurityService
						.CheckRolePermissions(new[] { AccessControlAdminRole.WorkflowAssignment.ToString() })
						.FirstOrDefault())
				{
					//получим ACL папки источника разом
					EntsAndACLs entsAndAcLsByEntityIds = this.VaultConnection.WebServiceManager.SecurityService.GetEntACLsByEntityIds(new long[] { sourceFolder.Id });
					if (entsAndAcLsByEntityIds != null && entsAndAcLsByEntityIds.ACLArray != null)
					{
						//если получены, то прописать на папку-копию
						System.Collections.Generic.List<ACE> aces = new System.Collections.Generic.List<ACE>();
						foreach (ACL acl in entsAndAcLsByEntityIds.ACLArray)
						{
							aces.AddRange(acl.ACEArray);
						}
						this.VaultConnection.WebServiceManager.SecurityService.UpdateACL(newFolder.Id, aces.ToArray(), PrpgType.ROOT);
					}
				}

				//Copy properties
				if (includeProperties)
				{
					System.Collections.Generic.List<PropInstParam> propInstPar = new System.Collections.Generic.List<PropInstParam>();
					PropInst[] propByEntityIds = this.VaultConnection.WebServiceManager.PropertyService
						.GetPropertiesByEntityIds(Enums.ClassIds.FLDR.ToString(), new long[] { sourceFolder.Id });
					foreach (PropInst propInst in propByEntityIds)
					{
						PropDef propDef = GetEntClassFolderPropDefs().FirstOrDefault(pd => pd.Id == propInst.PropDefId);
						if (!propDef.IsSys)
						{
							PropInstParam propInstParam = new PropInstParam()
								{
									PropDefId = propInst.PropDefId,
									Val = propInst.Val
								};
							propInstPar.Add(propInstParam);
						}
					}
					if (propInstPar.Count > 0)
					{
						PropInstParamArray propInstParamArray = new PropInstParamArray()
							{
								Items = propInstPar.ToArray()
							};
						this.VaultConnection.WebServiceManager.DocumentServiceExtensions
							.UpdateFolderProperties(new long[] { newFolder.Id },
								new PropInstParamArray[] { propInstParamArray });
					}
				}
				ret = true;



				//рекурсивное создание всех содержащихся там папок
				if (mCloneToDepth > mRecursionDepth)
				{
					foreach (Folder folder in this.VaultConnection.WebServiceManager.DocumentService
						.GetFoldersByParentId(sourceFolder.Id, false))
					{
						//создаем из найденных
						if (!(CopyFolder(folder, newFolder, folder.Name, includeProperties, out errMsg)))
						{
							ret = false;
							break;
						}
					}
				}
			}
			catch (Exception ex)
			{
				ret = false;
				errMsg = ex.Message;                
            }
			mRecursionDepth--;
			return ret;
		}

        /// <summary>
        /// Copy source folder to target parent folder
        /// </summary>
        /// <param name="sourceFolder">Source folder to copy</param>
        /// <param name="parentFolder">Target parent folder, will be created</param>
        /// <param name="newFolderName">New folder name, based on source folder name, or other</param>
        /// <param name="propDefId_propVal">Dictionary whose key = PropertyDefinitionID and Value = Value for folder which need to insert.</param>
        /// <param name="errMsg">The error MSG.</param>
        /// <returns><c>true</c> if folder copied succesfully, otherwise <c>false</c>.</returns>
        public bool CopyFolder(Folder sourceFolder, Folder parentFolder, string newFolderName,
		                       System.Collections.Generic.Dictionary<long, object> propDefId_propVal, out string errMsg)
		{
			bool ret = false;
			errMsg = string.Empty;

			mRecursionDepth++;
			try
			{
				Folder newFolder = null;

				//для начала создаем пустую папку
				if (FolderMaster.FolderExists(this.VaultConnection.WebServiceManager.DocumentService,
					string.Format("{0}/{1}", parentFolder.FullName, newFolderName), out newFolder))
				{
					//если была найдена, то не нужно убивать все свойства
				}
				else
				{
					//na сложку создаем категорию источника
					newFolder = this.VaultConnection.WebServiceManager.DocumentServiceExtensions
						.AddFolderWithCategory(newFolderName, parentFolder.Id, parentFolder.IsLib, sourceFolder.Cat.CatId);
				}

				//ACL
				if (IncludeACL && this.VaultConnection.WebServiceManager.SecurityService
					    .CheckRolePermissions(new[] {AccessControlAdminRole.WorkflowAssignment.ToString()})
					    .FirstOrDefault())
				{
					//получим ACL папки источника разом
					EntsAndACLs entsAndAcLsByEntityIds =
						this.VaultConnection.WebServiceManager.SecurityService.GetEntACLsByEntityIds(new long[] {sourceFolder.Id});
					if (entsAndAcLsByEntityIds != null && entsAndAcLsByEntityIds.ACLArray != null)
					{
						//если получены, то прописать на папку-копию-
						System.Collections.Generic.List<ACE> aces = new System.Collections.Generic.List<ACE>();
						foreach (ACL acl in entsAndAcLsByEntityIds.ACLArray)
						{
							aces.AddRange(acl.ACEArray);
						}
						this.VaultConnection.WebServiceManager.SecurityService.UpdateACL(newFolder.Id, aces.ToArray(), PrpgType.ROOT);
					}
				}

				//Add properties whose key defined
				if (propDefId_propVal != null && propDefId_propVal.Count > 0)
				{
					System.Collections.Generic.List<PropInstParam> propInstPar = new System.Collections.Generic.List<PropInstParam>();
					foreach (var kvp in propDefId_propVal)
					{
						PropInstParam propInstParam = new PropInstParam()
						{
							PropDefId = kvp.Key,
							Val = kvp.Value
						};
						propInstPar.Add(propInstParam);
					}
					PropInstParamArray propInstParamArray = new PropInstParamArray()
					{
						Items = propInstPar.ToArray()
					};
					this.VaultConnection.WebServiceManager.DocumentServiceExtensions
						.UpdateFolderProperties(new long[] { newFolder.Id }, new PropInstParamArray[] { propInstParamArray });
				}
				ret = true;

				//рекурсивное создание всех содержащихся там папок
				if (mCloneToDepth > mRecursionDepth)
				{
					foreach (Folder folder in this.VaultConnection.WebServiceManager.DocumentService.GetFoldersByParentId(sourceFolder.Id, false))
					{
						//создаем из найденных
						if (!(CopyFolder(folder, newFolder, folder.Name, null, out errMsg)))
						{
							ret = false;
							break;
						}
					}
				}
			}
			catch (Exception ex)
			{
				ret = false;
				errMsg = ex.Message;
			}

			mRecursionDepth--;
			return ret;
		}

		/// <summary>
		/// Gets or sets the VaultConnection
		/// </summary>
		private Connection VaultConnection
		{
			get { return this.mVaultConnection; }
			set { this.mVaultConnection = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether [include ACL].
		/// </summary>
		/// <value>
		///   <c>true</c> if [include ACL]; otherwise, <c>false</c>.
		/// </value>
		private bool IncludeACL
		{
			get { return this.mIncludeACL; }
			set { this.mIncludeACL = value; }
		}
	}
}
