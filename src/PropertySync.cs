/*
 * Loads the Vault property definitions for files and folders at construction, and writes a file's
 * component property values back into its stored content. SyncProperties skips files with no
 * property equivalence failures unless forced. Otherwise it checks the file out and reads its
 * component properties, then undoes the checkout if any belong to a cloaked entity class or none
 * remain to write. If there are values to write, it copies the uploaded bytes through the
 * filestore with write requests and checks the copy in with the file's current associations. The
 * finally block undoes any checkout that is still open, so an exception does not leave the file
 * checked out.
 */
using Autodesk.Connectivity.WebServices;
using Autodesk.Connectivity.WebServicesTools;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Ixsato.EVVETIA.Common4VLT
{
    public class PropertySync
    {
        /// <summary>
        /// Předpokládám, že tyto nastavení je stejné pro File i Folder entitu
        /// </summary>
        private System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<long, Autodesk.Connectivity.WebServices.PropDef>> ecIdPropDefXRef = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<long, Autodesk.Connectivity.WebServices.PropDef>>();
        /// <summary>
        /// Makes one service call per entity class and keys its definitions by class id, then by
        /// definition id; ToDictionary throws if the service returns two definitions with the same
        /// id.
        /// </summary>
        public PropertySync(Autodesk.Connectivity.WebServicesTools.WebServiceManager svcmgr)
        {
            string[] entityClassIds = new string[] { Autodesk.Connectivity.WebServices.FILE.CLASS_ID, Autodesk.Connectivity.WebServices.FOLDER.CLASS_ID };

            foreach (string entityClassId in entityClassIds)
            {
                ecIdPropDefXRef.Add(entityClassId, svcmgr.PropertyService.GetPropertyDefinitionsByEntityClassId(entityClassId).ToDictionary(pd => pd.Id));
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="svcmgr"></param>
        /// <param name="file"></param>
        /// <param name="comment"></param>
        /// <param name="allowSync"></param>
        /// <param name="writeResults"></param>
        /// <param name="cloakedEntityClasses"></param>
        /// <param name="force">Pokud true, tak donutí synchronizaci</param>
        /// <returns></returns>
        public Autodesk.Connectivity.WebServices.File SyncProperties(Autodesk.Connectivity.WebServicesTools.WebServiceManager svcmgr, Autodesk.Connectivity.WebServices.File file, string comment, bool allowSync
            , out Autodesk.Connectivity.WebServices.PropWriteResults writeResults
            , out string[] cloakedEntityClasses
            , bool force = false)
        {
            writeResults = null;
            cloakedEntityClasses = null;

            // Without force, the file is processed only when the server reports at least one
            // equivalence failure; otherwise it is returned unchanged and both out values stay
            // null.
            if (force == false)
            {
                var complianceFailures = svcmgr.PropertyService.GetPropertyComplianceFailuresByEntityIds(Autodesk.Connectivity.WebServices.FILE.CLASS_ID, new long[] { file.Id }, true);
                // Null failure arrays count as zero, so two entries holding 3 failures and null
                // give a total of 3.
                int complianceFailuresCount = complianceFailures == null ? 0 : complianceFailures.Sum(compFail => compFail.PropEquivFailArray == null ? 0 : compFail.PropEquivFailArray.Length);
                if (complianceFailures == null || complianceFailuresCount == 0)
                {
                    return file;
                }
            }

            Autodesk.Connectivity.WebServices.ByteArray uploadTicket;
            // The checkout returns the updated file record and the upload ticket whose bytes
            // CopyFile copies later.
            file = svcmgr.DocumentService.CheckoutFile(file.Id, CheckoutFileOptions.Master, Environment.MachineName, string.Empty, comment, out uploadTicket);
            try
            {
                CompProp[] componentProperties = svcmgr.DocumentService.GetComponentProperties(file.Id, null);

                // A negative definition id marks a property that cannot be resolved, so its entity
                // class ids are returned to the caller and nothing is written.
                cloakedEntityClasses = componentProperties.Where(p => p.PropDefId < 0).Select(p => p.EntClassId).ToArray();
                if (cloakedEntityClasses != null && cloakedEntityClasses.Length > 0)
                {
                    return file = svcmgr.DocumentService.UndoCheckoutFile(file.MasterId, out uploadTicket);
                }

                // Keeps only positive ids, which also drops any property with id zero.
                componentProperties = componentProperties.Where(p => p.PropDefId > 0).ToArray();

                if (componentProperties == null || componentProperties.Length == 0)
                {
                    return file = svcmgr.DocumentService.UndoCheckoutFile(file.MasterId, out uploadTicket);
                }

                PropWriteReq[] propWriteRequests = componentProperties.Select(rp => new PropWriteReq
                {
                    Moniker = rp.Moniker,
                    CanCreate = rp.CreateNew,
                    Val = rp.Val
                }).ToArray();

                PropWriteRequests write_requests = new PropWriteRequests() { Requests = propWriteRequests };

                // The property values are written into a new copy of the content, and the
                // per-property outcome is reported through writeResults.
                var copyfilebytes = svcmgr.FilestoreService.CopyFile(uploadTicket.Bytes, System.IO.Path.GetExtension(file.Name), allowSync, write_requests, out writeResults);

                // The file's current associations are turned into checkin parameters, so the new
                // version keeps them.
                FileAssocParam[] assocParams = svcmgr.DocumentService.GetFileAssociationLitesByIds(new long[] { file.Id }, FileAssocAlg.Actual, FileAssociationTypeEnum.None, false, FileAssociationTypeEnum.All, false, true, false, true).Select(fa => new FileAssocParam
                {
                    Typ = fa.Typ,
                    CldFileId = fa.CldFileId,
                    Source = fa.Source,
                    RefId = fa.RefId,
                    ExpectedVaultPath = fa.ExpectedVaultPath
                }).ToArray();

                // Checks in the copied bytes under the same name, file class and hidden flag, with
                // the comment used at checkout.
                file = svcmgr.DocumentService.CheckinUploadedFile(
                        file.MasterId,
                        comment,
                        false,
                        DateTime.Now,
                        assocParams,
                        null,
                        true,
                        file.Name,
                        file.FileClass,
                        file.Hidden,
                        new ByteArray() { Bytes = copyfilebytes });

            }
            finally
            {
                // If the checkin throws, file still holds the checked-out record, so the checkout
                // is undone here.
                if (file.CheckedOut == true)
                {
                    file = svcmgr.DocumentService.UndoCheckoutFile(file.MasterId, out uploadTicket);
                }
            }
            return file;
        }

        /// <summary>
        /// Převede string na jednotlivé datové typy Vault parametru
        /// </summary>
        /// <param name="value"></param>
        /// <param name="dataType"></param>
        /// <returns></returns>
        private static object GetValueFromString(string value, DataType dataType)
        {
            if (value == null)
                return null;

            // Dates are parsed culture-independently and then shifted to local time; numbers use
            // the invariant culture, so "1.5" parses as 1.5 on any machine.
            if (dataType == DataType.DateTime)
                return DateTime.Parse(value, CultureInfo.InvariantCulture).ToLocalTime();
            else if (dataType == DataType.Numeric)
            {
                return Double.Parse(value, CultureInfo.InvariantCulture);
            }
            else if (dataType == DataType.Bool)
                return bool.Parse(value);

            // Types other than date, number and bool are returned as the original string.
            return value;
        }
    }
}
