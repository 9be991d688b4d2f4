using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using System;
using System.Linq;

/// <summary>
/// Documentation for permissions: C:\ProgramData\Autodesk\Vault 2014\Extensions\HTMLHelp\InventorHTMLHelp\Help\Autodesk_Vault_API_Wiki@[en-US]_AdminService.htm
/// </summary>
namespace Ixsato.EVVETIA.Common4VLT
{
    /// <summary>
    /// Permission IDs and checks against the permissions the server reports for a user.
    /// </summary>
    public class PermissionMaster
    {
        #region enums
        /// <summary>
        /// The numeric values are the server's permission IDs and are compared directly, so never
        /// renumber them. The declaration order is not numeric, for example 117 sits among the 30s
        /// and 125 comes before 122. Look values up by number, not by position.
        /// </summary>
        public enum Permissions
        {
            // en commentaire, les éléments du dernier post
            // https://adndevblog.typepad.com/manufacturing/2013/07/vault-database-settings-security-roles-and-products.html
            //Add Folder
            FolderCreate = 1,
            //Delete Folder
            FolderDelete = 2,
            //Read Folder
            FolderRead = 3,
            //Add File
            FileCreate = 4,
            //Delete File  -- CONDITIONAL
            FileDeleteConditional = 5,
            //Read File
            FileRead = 6,
            //Check Out File
            FileCheckOut = 8,
            //Undo Checkout File - Own
            FileUndoCheckOutCurrentUser = 9,
            //Check In File CheckIn File
            FileCheckIn = 10,
            //Rename File  Rename
            FileRename = 11,
            //Rename Folder
            FolderRename = 12,
            //Delete File - UNCONDITIONAL
            FileDeleteUnconditional = 13,
            //Used in the GUI to determine whether to show the "Modify other user's checkouts" option. It is mapped via the External addin template "RollbackCheckout" method.
            FileUndoCheckOutAllUsers = 17,
            //Move a file RenameMove =
            FileMove = 19,
            //Promote a file
            FilePromote = 20,
            //Create Item
            ItemCreate = 22,
            //Read Item
            ItemRead = 23,
            //Edit Item
            ItemEdit = 24,
            //Change Item Number
            ItemChangeItemNumber = 27,
            //Administer Item numbers
            ItemAdministerItemNumber = 34,
            /// <summary>
            /// Declared out of numeric order. Its value, not its position, is what is sent.
            /// </summary>
            ItemPurge = 117, // this one is just not in the list they posted, I added it
            //Delete state "CONDITIONAL'
            FileVersionDeleteConditional = 35,
            //Delete Unconditional"
            FileVersionDeleteUnconditional = 36,
            //Update File Relationships (This function is deprecated and should not be used for current development)
            FileDependencyUpdate = 37,
            //Create User (Admin Only)
            UserCreate = 39,
            //Read User (admin only) ReadUsers =
            UserRead = 41,
            //Update User (Admin Only)
            UserUpdate = 42,
            //Manage Roles (Admin Only)
            UserAssignRole = 43,
            //Update File Relationships
            FileDependencyAdd = 44,
            //Update File Relations hips
            FileDependencyDelete = 45,
            //Create Vault
            VaultCreate = 46,
            //Delete Vault
            VaultDelete = 47,
            //Attach Vault (allows for mounting additional vaults to the local server)
            VaultAttach = 48,
            //Detach Vault
            VaultDetach = 49,
            //Purge File(allows for completely removing orphaned file data from the vault. Must be called from the vault server.
            PurgeFiles = 51,
            //Set Puge Options
            PurgeSetOptions = 52,
            //Get Purge Options
            PurgeGetOptions = 53,
            //Manage Roles - this is the same as existing Permissions.UserAssignRole
            ManageRoles = 54,
            //Rebuild Property Index
            PropertiesRebuildIndex = 60,
            //Backup Vault
            VaultBackup = 62,
            //Restore Vault
            VaultRestore = 63,
            //Import from ERP
            ERPImport = 64,
            //Export to ERP
            ERPExport = 65,
            //Library Information Update
            LibraryInfoUpdate = 69,
            //Add files to Content Center or move a folder tree into Content Center
            ContentPublish = 72,
            //Create a new content center category
            ContentCategoryAdd = 73,
            //Delete a content center category
            ContentCategoryDelete = 74,
            //Modify a content category
            ContentCategoryUpdate = 75,
            //Set Vault Options
            VaultOptionsSet = 76,
            //Get Vault Options
            VaultOptionsGet = 77,
            //Read Label
            LabelRead = 78,
            //Create Label
            LabelCreate = 79,
            //Delete Label
            LabelDelete = 80,
            //Modify a User's Identity
            AdminUserUpdate = 81,
            //Read User Identity
            AdminUserRead = 82,
            ChangeOrderEdit = 83,
            ChangeOrderParticipate = 84,
            ChangeOrderRoutingCreate = 85,
            ChangeOrderRoutingEdit = 86,
            ChangeOrderAdministerNumber = 87,
            ItemDeleteConditional = 89,
            ForumRead = 90,
            ItemAdministerUnitOfMeasure = 91,
            ChangeOrderRead = 92,
            //Create a new ECO
            ChangeOrderCreate = 93,
            //Create library
            LibraryCreate = 96,
            //Delete library
            LibraryDelete = 97,
            //Attach library
            LibraryAttach = 98,
            //Detach library
            LibraryDetach = 99,
            //View ACL Information
            ACLRead = 102,
            ACLWrite = 103,
            //Override a Files State
            FileStatusOverride = 104,
            //Administer DWF Watermark Definitions
            AdministerDWFWatermarkDefinitions = 105,
            //Access Cloaked Entities
            AccessCloakedEntities = 106,
            //Remote Site Functions
            VaultSite = 107,
            //Migrate Vaults
            VaultMigrate = 108,
            //Migrate Libraries
            LibraryMigrate = 109,
            //Remote sites can modify GPR and tables
            RemoteSite = 110,
            //Configure site settings
            ManageSite = 111,
            //Manage Local and Remote File Naming Schemes
            FileNamingSchemeUpdate = 112,
            //Ignore State Transition Rules
            OverrideRestrictLifeCycleStateChangeToChangeOrder = 113,
            //Delete ECO
            ChangeOrderDeleteUnconditional = 114,
            //Defragment a Vault
            VaultDefragment = 115,
            //Defragment a Library
            LibraryDefragment = 116,
            // this one is section Job Item GUI Permissions




            //Read jobs in the queue History
            JobQueueRead = 118,
            //Enqueue a new job
            JobQueueAdd = 119,
            //Reserve Job
            JobQueueReserve = 120,
            //Delete committed Jobs from Queue
            JobQueueDelete = 121,
            //Enable or disable job processor
            JobQueueEnable = 125,

            //Change File/Folder Number
            FileChangeFileNumber = 122,
            //Administer File/Folder Numbers
            FileAdministerFileNumber = 123,

            //Add, remove, or modify design visualization attachments
            FileModifyDesignVisualizationAttachment = 124,
            /// <summary>
            /// The numbering jumps from here to 201. Values in between are not represented by this
            /// enum.
            /// </summary>
            FileBOMRead = 126,

            // this one is also not on the list (it's odd they skip from 126 to 201 without comment)
            FileAddRemoveUserDefinedProperty = 201,
            //Change Files Lifecycle State
            FileChangeLifeCycleState = 202,
            FileChangeLifeCycleDefinition = 203,
            FileChangeRevision = 204,
            FileChangeRevisionScheme = 205,
            FileChangeCategory = 206,
            ManageBehaviorDefinition = 207,
            ReadBehaviorDefinition = 208,
            ManagePropertyDefinition = 209,
            ManageWorkgroup = 210,
            TransferAdminOwnership = 211,
            TransferEntityOwnership = 212,
            LinkRead = 213,
            LinkCreate = 214,
            LinkDelete = 215,
            FolderEditUserDefinedProperty = 216,
            FolderAddRemoveUserDefinedProperty = 217,
            FolderChangeCategory = 218,
            ItemAddRemoveUserDefinedProperty = 219,

            HistoryImport = 221,
            ChangeOrderRestrictedChange = 222,
            ItemDeleteUnconditional = 223,
            LinkMove = 224,

            CustomEntityRead = 225,
            CustomEntityCreate = 226,

            FolderChangeLifeCycleState = 227,
            FolderChangeLifeCycleDefinition = 228,

            CustomEntityDeleteConditional = 229,
            CustomEntityDeleteUnconditional = 230,
            CustomEntityManageDefinitions = 231,
            
            CustomEntityChangeCategory = 233,
            CustomEntityRename = 234,

            CustomEntityEditUserDefinedProperty = 236,
            CustomEntityAddRemoveUserDefinedProperty = 237,
            CustomEntityChangeLifeCycleState = 238,
            CustomEntityChangeLifeCycleDefinition = 239,

            ItemChangeCategory = 240,
            ItemChangeRevision = 241,
            ItemChangeRevisionScheme = 242,
            ItemChangeLifeCycleState = 243,
            ItemChangeLifeCycleDefinition = 244,
            ItemVersionDelete = 245,
            ItemRollbackLifeCycleState = 246,
            FileGetRollbackLifecycleTarget = 247,
            FileRollbackLifecycleState = 248,
            FileBOMUpdate = 249,
            LinkEditUserDefinedProperty = 250,
            LinkAddRemoveUserDefinedProperty = 251,
            ChangeOrderDeleteConditional = 252,
            EntityAttributesGet = 253,
            EntityAttributesSet = 254,
            ManageNumberingScheme = 255,

            //Download File Permission
            FileDownload = 256,

            // markups are the same as 
            // - comments in a PDF
            // - Markup comments made in a view by Revu (On Dive)
            // - comments in Inventor
            MarkupRead = 257,
            MarkupEdit = 258,
            MarkupDelete = 259
        }
        #endregion

        /// <summary>
        /// The cast to int and widening to long keep the ID unchanged. All declared values fit in
        /// int.
        /// </summary>
        public static long GetPermissIdByEnum(Permissions permis)
        {
            return (int)permis;
        }

        /// <summary>
        /// une façon de connaître l'existence d'autorisations use 
        /// </summary>
        /// <param name="permis">the permission to look for</param>
        /// <param name="vltCn">the vault connection</param>
        /// <param name="userId">the user to check, or -1 for the current user</param>
        /// <returns></returns>
        public static bool UserHasPermission(PermissionMaster.Permissions permis, Connection vltCn, long userId = -1)
        {
            bool hasPermission = false;

            try
            {
                if (userId == -1)
                {
                    userId = vltCn.UserID;
                }

                long permId = GetPermissIdByEnum(permis);
                // True only if the ID appears among the permissions the server returns for that
                // user. Membership of a role is not checked by name.
                hasPermission = vltCn.WebServiceManager.AdminService.GetPermissionsByUserId(userId).Any(e => e.Id == permId);
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a plain Exception carrying the method name and the
                // original message. The original type and stack trace are not kept, so callers
                // cannot catch by the specific type.
                throw new Exception(System.Reflection.MethodBase.GetCurrentMethod().Name + ": " + ex.Message);
            }

            return hasPermission;
        }

        /// <summary>
        /// determines if a person is a Vault Writer
        /// </summary>
        /// <param name="vltCn">the vault connection</param>
        /// <param name="userId">You can skip this property which grabs the current user's permissions or if you pass it, it returns the permissions of the user matching the ID you passed</param>
        /// <returns></returns>
        public static bool UserIsVaultOptionWriter(Connection vltCn, long userId = -1)
        {
            // Used as the test for writing vault options: it means holding VaultOptionsSet (76).
            return UserHasPermission(Permissions.VaultOptionsSet, vltCn, userId);
        }

        /// <summary>
        /// determines if a person is a Vault Admin
        /// </summary>
        /// <param name="vltCn">the vault connection</param>
        /// <param name="userId">You can skip this property which grabs the current user's permissions or if you pass it, it returns the permissions of the user matching the ID you passed</param>
        /// <returns></returns>
        public static bool UserIsAdministrator(Connection vltCn, long userId = -1)
        {
            // Administrator here means holding ManageSite (111), not membership of any named role.
            return UserHasPermission(Permissions.ManageSite, vltCn, userId);
        }
    }
}
