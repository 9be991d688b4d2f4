using Autodesk.Connectivity.WebServices;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixsato.EVVETIA.Common4VLT
{
    /// <summary>
    /// Builds access-control entries from read, write, delete and download rights.
    /// </summary>
    public class SecurityMaster
    {
        /// <summary>
        /// Enum with access permission types
        /// </summary>
        public enum AccessPermissTypes
        {
            /// <summary>
            /// These values become the permission ids on AccessPermis, so renumbering them changes
            /// which right is sent.
            /// </summary>
            Read = 1,
            Write = 2,
            Delete = 3,
            Download = 4
        }

        /// <summary>
        /// Enum with access permission rights
        /// </summary>
        public enum AccessPermissRights
        {
            Allow = 0,
            Deny = 1,
            /// <summary>
            /// NotDefined means no permission entry is created for that right.
            /// </summary>
            NotDefined = 2
        }

        /// <summary>
        /// Function that will create new Access control entry object
        /// </summary>
        /// <param name="userOrGroupId">id of user or group</param>
        /// <param name="rightToRead">Read access permission right</param>
        /// <param name="rightToWrite">Write access permission right</param>
        /// <param name="rightToDelete">Delete access permission right</param>
        /// <param name="rightToDownload">Download access permission right</param>
        /// <returns>Access Control Entry object</returns>
        public static ACE CreateACE(Int64 userOrGroupId, AccessPermissRights rightToRead, AccessPermissRights rightToWrite, AccessPermissRights rightToDelete, AccessPermissRights rightToDownload)
        {
            // The entry applies to the given user or group id with only the rights that are
            // defined.
            ACE item = new ACE();
            item.UserGrpId = userOrGroupId;
            item.PermisArray = CreateAccessPermisArray(rightToRead, rightToWrite, rightToDelete, rightToDownload);
            return item;
        }

        /// <summary>
        /// Function that will create new Access permission object array
        /// </summary>
        /// <param name="rightToRead">Read access permission right</param>
        /// <param name="rightToWrite">Write access permission right</param>
        /// <param name="rightToDelete">Delete access permission right</param>
        /// <param name="rightToDownload">Download access permission right</param>
        /// <returns></returns>
        public static AccessPermis[] CreateAccessPermisArray(AccessPermissRights rightToRead, AccessPermissRights rightToWrite, AccessPermissRights rightToDelete, AccessPermissRights rightToDownload)
        {
            // Rights left as NotDefined are skipped, so the array holds from zero to four items in
            // read, write, delete, download order.
            List<AccessPermis> accessPermisList = new List<AccessPermis>();

            if (rightToRead != AccessPermissRights.NotDefined)
                accessPermisList.Add(CreateAccessPermis(AccessPermissTypes.Read, rightToRead));

            if (rightToWrite != AccessPermissRights.NotDefined)
                accessPermisList.Add(CreateAccessPermis(AccessPermissTypes.Write, rightToWrite));

            if (rightToDelete != AccessPermissRights.NotDefined)
                accessPermisList.Add(CreateAccessPermis(AccessPermissTypes.Delete, rightToDelete));

            if (rightToDownload != AccessPermissRights.NotDefined)
                accessPermisList.Add(CreateAccessPermis(AccessPermissTypes.Download, rightToDownload));

            // If every right is NotDefined, the array is empty, never null.
            return accessPermisList.ToArray();
        }

        /// <summary>
        /// Function that will create new Access permission object
        /// </summary>
        /// <param name="accessPermissType">Type of the permision</param>
        /// <param name="accessPermissRight">Right for the permision</param>
        /// <returns>New AccessPermis object</returns>
        public static AccessPermis CreateAccessPermis(AccessPermissTypes accessPermissType, AccessPermissRights accessPermissRight)
        {
            AccessPermis accessPermissionItem = null;
            // NotDefined returns null, so callers outside CreateAccessPermisArray must handle a
            // null result.
            if (accessPermissRight != AccessPermissRights.NotDefined)
            {
                accessPermissionItem = new AccessPermis();
                accessPermissionItem.Id = (long)accessPermissType;
                // Allow becomes true and Deny becomes false.
                accessPermissionItem.Val = accessPermissRight == AccessPermissRights.Allow;
            }

            return accessPermissionItem;
        }
    }
}
