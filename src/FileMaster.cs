using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;
using Autodesk.DataManagement.Client.Framework.Vault.Results;
using Autodesk.DataManagement.Client.Framework.Vault.Settings;

using VDF = Autodesk.DataManagement.Client.Framework;
using File = Autodesk.Connectivity.WebServices.File;
using Folder = Autodesk.Connectivity.WebServices.Folder;

using Ixsato.EVVETIA.Common4VLT.Properties;
using Ixsato.EVVETIA.Common4VLT.Utilities;

namespace Ixsato.EVVETIA.Common4VLT
{
    /// <summary>
    /// Static helpers for moving files between the vault and local disk and for rewriting file
    /// properties and BOM values through check-out and check-in.
    /// </summary>
    public class FileMaster
    {

        #region DownloadFile

        /// <summary>
        /// Downloads the latest content of a vault file to the given full path, replacing any
        /// existing local file and copying the vault create and modify dates onto it. Any failure
        /// is rethrown with the method name and the step that was running.
        /// </summary>
        public static void DownloadFile(Connection vltCn
                                        , File vaultedFile
                                        , string downloadAsFfn
                                        , bool allowSync = true)
        {
            string step = "Init";
            try
            {
                step = "Check destination";
                step += ": " + downloadAsFfn;

                // Creates the destination folder tree first so the write below cannot fail on a
                // missing directory; it does nothing when the folder already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(downloadAsFfn));

                step = "Get download ticket";
                ByteArray bDownloadTkt = (vltCn.WebServiceManager.DocumentService.GetDownloadTicketsByFileIds(new long[] { vaultedFile.Id }))
                                            .FirstOrDefault();

                step = "File: " + vaultedFile.Name + " (ID: " + vaultedFile.Id + ")";
                byte[] bFileData = DownloadFileContents(vltCn, bDownloadTkt, allowSync);

                step = "Delete local file";
                step += ": " + downloadAsFfn;
                // The old file is removed before writing; File.Delete does not throw when the file
                // is absent.
                System.IO.File.Delete(downloadAsFfn);

                step = "Writing everything";
                step += ": " + downloadAsFfn;
                System.IO.File.WriteAllBytes(downloadAsFfn, bFileData);

                step = "Setting file properties";
                step += ": " + downloadAsFfn;
                // The local timestamps are set from the vault record so later comparisons of local
                // and vault dates line up.
                System.IO.File.SetCreationTime(downloadAsFfn, vaultedFile.CreateDate);
                System.IO.File.SetLastWriteTime(downloadAsFfn, vaultedFile.ModDate);

                step = "Validating the result";
                step += ": " + downloadAsFfn;
                if (!System.IO.File.Exists(downloadAsFfn))
                {
                    throw new Exception(Resources.FileNotFound + ": " + downloadAsFfn);
                }
            }
            catch (Exception e)
            {
                throw new Exception(AdminMaster.GetExceptionMessage(e
                        , method: MethodBase.GetCurrentMethod()
                        , step: step));
            }
        }

        /// <summary>
        /// Reads the whole file for a download ticket into memory in server-sized parts and returns
        /// it as one array.
        /// </summary>
        public static byte[] DownloadFileContents(Connection vltCn
                                                , ByteArray downloadTicket
                                                , bool allowSync = true)

        {
            byte[] fileBytes = null;
            string step = "Init";
            try
            {
                // The server's maximum part size bounds each requested range; requests larger than
                // this are not used.
                long maxPartLen = vltCn.WebServiceManager.FilestoreService.GetMaximumPartSize();
                step = "Init";
                // Compression is switched off so each received part can be copied straight into
                // the stream without decoding.
                vltCn.WebServiceManager.FilestoreService.CompressionHeaderValue = new CompressionHeader();
                vltCn.WebServiceManager.FilestoreService.CompressionHeaderValue.Supported = Compression.None;
                vltCn.WebServiceManager.FilestoreService.FileTransferHeaderValue = new FileTransferHeader();
                // The transfer header is cleared so the loop below starts with a null header,
                // which forces at least one part request before IsComplete is checked.
                vltCn.WebServiceManager.FilestoreService.FileTransferHeaderValue = null;

                using (MemoryStream memStr = new MemoryStream())
                {
                    long byteCtr = 0;
                    // Loops until the server marks the transfer complete; each pass asks for the
                    // inclusive range byteCtr to byteCtr + maxPartLen - 1, e.g. with a 4 MB part
                    // size the first request covers bytes 0..4194303.
                    while (vltCn.WebServiceManager.FilestoreService.FileTransferHeaderValue == null
                        || !vltCn.WebServiceManager.FilestoreService.FileTransferHeaderValue.IsComplete)
                    {
                        step = "Download file part";
                        //Download the file part
                        using (Stream filePart = vltCn.WebServiceManager.FilestoreService.DownloadFilePart(
                                                   downloadTicket.Bytes
                                                   , byteCtr
                                                   , byteCtr + maxPartLen - 1
                                                   , allowSync))
                        {
                            // UncompressedSize is the length of the part just received and
                            // advances the offset for the next request; a part reporting zero is
                            // not copied and the offset stays put, so the loop then depends on the
                            // server setting IsComplete.
                            int partSize = vltCn.WebServiceManager.FilestoreService?.FileTransferHeaderValue?.UncompressedSize ?? 0;
                            if (partSize > 0)
                            {
                                //Write the part to the memory stream
                                step = "Copy to: " + nameof(memStr);
                                filePart.CopyTo(memStr);

                                //Update the byte counter
                                byteCtr += partSize;
                            }
                        }
                    }

                    //Get the result
                    step = "Init bytes";
                    // byteCtr equals the total of all copied parts, so the array is sized to
                    // exactly the bytes held in the memory stream; an empty file yields a
                    // zero-length array.
                    fileBytes = new byte[byteCtr];
                    if (byteCtr > 0)
                    {
                        //Get the byte array
                        step = "Read bytes";
                        // The stream position is at the end after the copies, so it must be
                        // rewound before reading back.
                        memStr.Seek(0, SeekOrigin.Begin);
                        // The cast to int limits this path to files under 2 GB, since byte arrays
                        // and MemoryStream are int-indexed.
                        memStr.Read(fileBytes, 0, (int)byteCtr);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(AdminMaster.GetExceptionMessage(e
                        , method: MethodBase.GetCurrentMethod()
                        , step: step));
            }
            return fileBytes;
        }

        #endregion -- DownloadFile

        #region FileDownloadedToLocalDir

        /// <summary>
        /// Downloads a vault file to downloadAsFfn, optionally checking it out to this machine
        /// first. Returns false with errMsg filled instead of throwing.
        /// </summary>
        public static bool FileDownloadedToLocalDir(Connection vltCn
                                                , File vaultedFile
                                                , bool checkoutFile
                                                , string downloadAsFfn
                                                , out string errMsg)

        {
            bool bHlp = true;
            errMsg = "";
            string step = "Init";
            string tempFile = null;
            try
            {
                step = "Check destination";
                Directory.CreateDirectory(Path.GetDirectoryName(downloadAsFfn));

                step = "Delete local file";
                // Any existing local copy must be gone before the copy below, because File.Copy
                // without overwrite fails when the target exists.
                if (!Filer.DeleteFile(downloadAsFfn, ref errMsg))
                {
                    throw new Exception(errMsg);
                }

                // Temp výstupní soubor
                step = "Get temporary file";
                // GetTempFileName creates an empty file; it is deleted straight away so only a
                // unique unused name is kept, and WriteAllBytes creates it again.
                tempFile = Path.GetTempFileName();
                step = "Get temporary directory";
                // má file na disku neexistující jméno!
                System.IO.File.Delete(tempFile);

                ByteArray bDownloadTkt = null;
                if (checkoutFile)
                {
                    step = "Checkout file";
                    // A file already checked out to the current user is accepted as is; no new
                    // check-out is made, and the ticket is fetched below.
                    if (vaultedFile.CheckedOut)
                    {
                        if (vaultedFile.CkOutUserId != vltCn.UserID)
                        {
                            string sUser = Resources.Another;

                            // The other user's name is looked up only for administrators; everyone
                            // else sees a generic label.
                            if (PermissionMaster.UserIsAdministrator(vltCn, -1))
                            {
                                sUser = AdminMaster.GetUserNameByUserId(vltCn, vaultedFile.CkOutUserId);
                            }
                            throw new Exception(String.Format(
                                                    Resources.FileIsCheckedOutToUserOnMachine
                                                    , vaultedFile.Name
                                                    , sUser
                                                    , vaultedFile.CkOutMach));
                        }
                    }
                    else
                    {
                        // Check-out returns a download ticket as well, which saves a separate
                        // ticket request.
                        vltCn.WebServiceManager.DocumentService.CheckoutFile(vaultedFile.Id
                                                                    , CheckoutFileOptions.Master
                                                                    , Environment.MachineName
                                                                    , downloadAsFfn
                                                                    , ""
                                                                    , out bDownloadTkt);
                    }
                }
                // Reached for plain downloads and for files already checked out to this user.
                if (bDownloadTkt == null)
                {
                    step = "Get download ticket";
                    bDownloadTkt = (vltCn.WebServiceManager.DocumentService.GetDownloadTicketsByFileIds(new long[] { vaultedFile.Id }))
                                                .FirstOrDefault();
                }

                step = "Download to temp directory";
                // Stahování do temp souboru
                System.IO.File.WriteAllBytes(tempFile
                                    , DownloadFileContents(vltCn, bDownloadTkt, true));
                step = "copy file" + ": " + tempFile + "=> " + downloadAsFfn;
                System.IO.File.Copy(tempFile, downloadAsFfn);

                step = "Set file attributes" + ": " + downloadAsFfn;
                // Clears read-only and other attributes the copy may carry, so the user can edit
                // the checked-out file.
                System.IO.File.SetAttributes(downloadAsFfn, FileAttributes.Normal);
                step = "Set file creation time" + ": " + downloadAsFfn;
                System.IO.File.SetCreationTime(downloadAsFfn, vaultedFile.CreateDate);
                System.IO.File.SetLastWriteTime(downloadAsFfn, vaultedFile.ModDate);

                step = "Delete tempfile" + ": " + tempFile;
                // temp file už není potřeba!
                if (!Filer.DeleteFile(tempFile, ref errMsg))
                {
                    throw new Exception(errMsg);
                }

                step = "Validating the result";
                if (!System.IO.File.Exists(downloadAsFfn))
                {
                    throw new Exception(Resources.FileNotFound + ": " + downloadAsFfn);
                }

                errMsg = "";
            }
            catch (Exception e)
            {
                // The temp copy is not left behind when a later step fails.
                Filer.DeleteFile(tempFile, ref errMsg);
                errMsg = AdminMaster.GetExceptionMessage(e
                        , method: MethodBase.GetCurrentMethod()
                        , step: step);
                bHlp = false;
            }

            return bHlp;
        }

        /// <summary>
        /// Finds the latest version by full vault path and downloads it into downloadPath under its
        /// vault name. Lookup failures throw; download failures come back through errMsg.
        /// </summary>
        public static bool FileDownloadedToLocalDir(Connection vltCn
                                                , string vaultFileFullName
                                                , bool checkoutFile
                                                , string downloadPath
                                                , out string errMsg)
        {
            bool bHlp = true;
            try
            {
                File[] vf = vltCn.WebServiceManager.DocumentService.FindLatestFilesByPaths(new string[] { vaultFileFullName });
                // An empty result means the path matched nothing.
                if (vf == null || vf.Length == 0)
                {
                    throw new Exception(Resources.FileNotFound + ": " + vaultFileFullName);
                }

                bHlp = FileDownloadedToLocalDir(vltCn, vf[0], checkoutFile, Path.Combine(downloadPath, vf[0].Name), out errMsg);
            }
            catch (Exception e)
            {
                bHlp = false;
                throw new Exception(AdminMaster.GetExceptionMessage(e
                        , method: MethodBase.GetCurrentMethod()));
            }
            return bHlp;
        }

        #endregion -- FileDownloadedToLocalDir

        #region FileUploadedIntoAdmsFolder

        /// <summary>
        /// Uloží soubor do složky dokumenty vault
        /// </summary>
        /// <param name="vltCn">Připojení na vault</param>
        /// <param name="sourceFullFileName">Jméno fyzického souboru</param>
        /// <param name="targetVaultPath">Jméno složky, do které bude uložen</param>
        /// <param name="vaultFileName">Jméno na vault, pokud chcete jiné než je fyzický soubor</param>
        /// <param name="lastWrite">Datum uložení</param>
        /// <param name="vaultComment">Komentář</param>
        /// <param name="mFileType">Typ dokumentu</param>
        /// <param name="bUserCanInteract">Povolit případné otázky na uživatele</param>
        /// <param name="sErrMsg">Chybové hlášení</param>
        /// <returns>true-provedeno pořádku, false-chyba</returns>
        public static bool FileUploadedIntoAdmsFolder(Connection vltCn
                                                    , string sourceFullFileName
                                                    , ref string targetVaultPath
                                                    , string vaultFileName
                                                    , DateTime lastWrite
                                                    , string vaultComment
                                                    , FileClassification mFileType
                                                    , bool bUserCanInteract
                                                    , ref string sErrMsg)
        {
            bool bHlp = true;
            string step = "Init";
            try
            {
                if (String.IsNullOrEmpty(vaultComment))
                {
                    vaultComment = string.Empty;
                }

                step = "Get source date";
                if (!System.IO.File.Exists(sourceFullFileName))
                {
                    throw new Exception(Resources.FileNotFound + ": " + sourceFullFileName);
                }

                if (String.IsNullOrEmpty(vaultFileName))
                {
                    vaultFileName = Path.GetFileName(sourceFullFileName);
                }

                // MinValue serves as "not given", in which case the source file's own last write
                // time is used.
                if (lastWrite == DateTime.MinValue)
                {
                    lastWrite = System.IO.File.GetLastWriteTime(sourceFullFileName);
                }

                // Najít složku, která je zadaná
                step = "Get target vault path";
                Folder folder = null;
                // Any lookup failure is reported as a missing target folder.
                try
                {
                    folder = vltCn.WebServiceManager.DocumentService.GetFolderByPath(targetVaultPath);
                }
                catch
                {
                    throw new Exception(Resources.TargetFolderDoesNotExist + ": " + targetVaultPath);
                }

                // Zkontroluj, jestli jméno souboru nemusí být unikátní
                bool bSaveFile = false;
                List<string> foldersContainingFile;
                // No file of this name in the vault means a new file can be added.
                if (GetFoldersContainingFile(vltCn, vaultFileName, out foldersContainingFile) == 0)  // Soubor nenalezen, je možné použít jakékoli jméno.
                {
                    bSaveFile = true;
                }
                else if (!foldersContainingFile.Contains(targetVaultPath))
                {
                    StringBuilder strErrMsg = new StringBuilder(vaultFileName + Environment.NewLine + Environment.NewLine);

                    // With unique names enforced, the only choices are moving to the existing
                    // folder or aborting; without interaction the upload fails.
                    if (vltCn.WebServiceManager.DocumentService.GetUniqueFileNameRequired())
                    {
                        if (bUserCanInteract)
                        {
                            strErrMsg.Append(Resources.UniqueFileNamesRequiredInTheVault + ": ");
                            // Only the first matching folder is offered, even when several hold
                            // the name.
                            strErrMsg.AppendFormat(Resources.TheFileNameAlreadyExistsInAnotherFolder + Environment.NewLine + Environment.NewLine, vaultFileName, foldersContainingFile[0]);
                            strErrMsg.Append(Resources.UploadTheFileIntoThisFolder);

                            DialogResult mRes = MessageBox.Show(strErrMsg.ToString(), Application.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                            if (mRes == DialogResult.OK)
                            {
                                // Moving the target to the folder holding the file leaves
                                // bSaveFile false, so that file gets a new version.
                                targetVaultPath = foldersContainingFile[0];
                            }
                            else
                            {
                                throw new Exception(Resources.UploadCancelledByTheUser);
                            }
                        }
                        else
                        {
                            throw new Exception(String.Format(Resources.TheFileCanOnlyBeUploadedIntoTheFolder, vaultFileName, foldersContainingFile[0]));
                        }
                    }
                    else
                    {
                        // Without enforcement, Yes moves to the existing folder, No adds a
                        // duplicate name in the chosen folder, and Cancel aborts.
                        if (bUserCanInteract)
                        {
                            strErrMsg.AppendFormat(Resources.TheFileNameAlreadyExistsInAnotherFolder + Environment.NewLine + Environment.NewLine, vaultFileName, foldersContainingFile[0]);
                            strErrMsg.Append(Resources.UploadTheFileIntoThisFolder + Environment.NewLine + Environment.NewLine);
                            strErrMsg.AppendLine(Resources.UploadFile_YesChangeTheTargetFolder);
                            strErrMsg.AppendLine(Resources.UploadFile_NoKeepTheTargetFolder);
                            strErrMsg.AppendLine(Resources.UploadFile_ExitAbortFileUpload);

                            DialogResult mRes = MessageBox.Show(strErrMsg.ToString(), Application.ProductName
                                                            , MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                            switch (mRes)
                            {
                                case DialogResult.Yes:
                                    targetVaultPath = foldersContainingFile[0];
                                    break;

                                case DialogResult.No:
                                    bSaveFile = true;
                                    break;

                                case DialogResult.Cancel:
                                    throw new Exception(Resources.UploadCancelledByTheUser);
                            }
                        }
                        else
                        {
                            // Without interaction and without enforcement, a duplicate name is
                            // added to the chosen folder.
                            bSaveFile = true;
                        }
                    }
                }

                // Built from the folder found for the original path; when the target was changed
                // above this object is used only on the add branch, which is not taken then.
                Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.Folder vaultFld = new Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.Folder(vltCn, folder);

                step = "Upload file";
                // The version branch below relies on targetVaultPath + "/" + vaultFileName
                // resolving to an existing file.
                if (bSaveFile)
                {
                    // Ulož soubor
                    using (Stream fileStream = System.IO.File.Open(sourceFullFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                    {
                        vltCn.FileManager.AddFile(vaultFld
                                                , vaultFileName
                                                , vaultComment
                                                , lastWrite
                                                , null
                                                , null
                                                , mFileType
                                                , false
                                                , fileStream);
                    }

                    bHlp = true;
                }
                else
                {
                    step = "Get revision file";
                    // Updatuj soubor
                    File mFile = vltCn.WebServiceManager.DocumentService.FindLatestFilesByPaths(new string[] { targetVaultPath + "/" + vaultFileName }).FirstOrDefault();
                    FileIteration fileIter = new FileIteration(vltCn, mFile);
                    // A file checked out by another user cannot be versioned; one checked out by
                    // the current user is checked in as it is.
                    if (fileIter.IsCheckedOut)
                    {
                        if (fileIter.CheckedOutUserId != vltCn.UserID)
                        {
                            throw new Exception(fileIter.EntityName + ": " + Resources.TheFileCheckedOutByAnotherUser);
                        }
                    }
                    else
                    {
                        AcquireFilesSettings aqSettings = new AcquireFilesSettings(vltCn, true);
                        aqSettings.DefaultAcquisitionOption = AcquireFilesSettings.AcquisitionOption.Checkout;
                        aqSettings.AddFileToAcquire(fileIter, AcquireFilesSettings.AcquisitionOption.Checkout);

                        //Checkout the file
                        AcquireFilesResults acquireResults = vltCn.FileManager.AcquireFiles(aqSettings);

                        // A cancelled acquisition means there is no checked-out iteration to check
                        // in.
                        if (acquireResults.IsCancelled) throw new Exception(Resources.TheFileCannotBeCheckedOut);

                        // The iteration returned by the check-out must be used for check-in, not
                        // the one read before.
                        fileIter = acquireResults.FileResults.FirstOrDefault().NewFileIteration;
                    }

                    step = "Checkin file";
                    vltCn.FileManager.CheckinFile(fileIter
                                        , vaultComment
                                        , false
                                        , null
                                        , null
                                        , true
                                        , vaultFileName
                                        , mFileType
                                        , false
                                        , new VDF.Currency.FilePathAbsolute(sourceFullFileName));
                }
            }
            catch (Exception e)
            {
                sErrMsg = AdminMaster.GetExceptionMessage(e
                        , method: MethodBase.GetCurrentMethod()
                        , step: step);
                bHlp = false;
            }
            return bHlp;
        }
        #endregion -- FileUploadedIntoAdmsFolder

        /// <summary>
        /// Collects into modelFiles the part and assembly files that fileId refers to, with no
        /// duplicates by master ID. Drawings found among the children are followed into their own
        /// references only when childRecurse is false, since with recursion the server already
        /// returns deeper levels.
        /// </summary>
        public static void GetModelsFileIsDependentOn(DocumentService docSvc, long fileId, bool childRecurse, ref List<File> modelFiles)
        {
            if (modelFiles == null)
                modelFiles = new List<File>();

            FileAssocArray[] fileAssocs = docSvc.GetRevisionFileAssociationsByIds(new long[] { fileId }
                                                                                , FileAssociationTypeEnum.None
                                                                                , false
                                                                                , FileAssociationTypeEnum.All
                                                                                , childRecurse
                                                                                , false
                                                                                , false
                                                                                , true);
            if (fileAssocs != null)
            {
                // Only the first association set is read, because a single file ID was requested.
                FileAssoc[] fileAssoc = fileAssocs.FirstOrDefault()?.FileAssocs ?? new FileAssoc[0];

                foreach (FileAssoc fileAssoci in fileAssoc)
                {
                    string ext = Path.GetExtension(fileAssoci.CldFile.Name).ToLower();
                    if (ext == ".ipt" || ext == ".iam")
                    {
                        if (!modelFiles.Select(x => x.MasterId).Contains(fileAssoci.CldFile.MasterId))
                            modelFiles.Add(fileAssoci.CldFile);
                    }
                    else if (ext == ".idw")
                    {
                        if (!childRecurse)
                        {
                            GetModelsFileIsDependentOn(docSvc, fileAssoci.CldFile.Id, childRecurse, ref modelFiles);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Vrací počet nalezených souborů, volitelně umožňuje vrátit složky, ve kterých jsou nalezené soubory obsaženy
        /// </summary>
        public static int GetFoldersContainingFile(Connection vltCn, string fileName, out List<string> folderList)
        {
            // Searches on the system Name property, so the match is on the file name alone, across
            // all folders under the root.
            PropertyDefinition propertyDefinition = vltCn.PropertyManager.GetPropertyDefinitionBySystemName("Name");
            folderList = new List<string>();

            // See the Autodesk.Connectivity.WebServices API
            // for additional information on the searchConds variable
            SrchCond[] srchConds = new SrchCond[1];

            // Search files in the Vault
            srchConds[0] = new SrchCond
            {
                PropDefId = propertyDefinition.Id,
                PropTyp = PropertySearchType.SingleProperty,
                SrchOper = (long)SearchOperator.Equals, // "is equal to"
                SrchTxt = fileName,
            };

            // Initialize the bookmark.
            string strBookmark = string.Empty;

            // Initialize the search status.
            SrchStatus status = null;

            List<FileFolder> foundFiles = new List<FileFolder>();

            // Get the root folder - the "$" sign represents the root folder.
            Folder rootFolder = vltCn.WebServiceManager.DocumentService.GetFolderRoot();

            // Pages through results with the bookmark until the collected count reaches the
            // server's total; status is null only before the first call. A null page (e.g. hits
            // hidden by permissions) ends the search.
            while ((status == null) || (foundFiles.Count < status.TotalHits))
            {
                FileFolder[] results = vltCn.WebServiceManager.DocumentService.FindFileFoldersBySearchConditions(
                                            srchConds
                                            , null
                                            , new long[] { rootFolder.Id }
                                            , true
                                            , true
                                            , ref strBookmark
                                            , out status);

                if (results != null)
                {
                    foundFiles.AddRange(results);

                    for (int i = 0; i < results.Length; i++)
                    {
                        folderList.Add(results[i].Folder.FullName);
                    }
                }
                else { break; }
            }
            return foundFiles.Count;
        }

        /// <summary>
        /// Hledání dokumentu v konkrétní složce
        /// </summary>
        /// <param name="oDocSvc">Document service</param>
        /// <param name="sFileName">Zadaný dokument</param>
        /// <param name="sFolderToSearchIn">Zadaná složka</param>
        /// <returns>Vrací false když nezná nebo nenajde zadaný dokument v zadané složce, true- když ano</returns>
        public static bool FileExistsInSpecifiedFolder(DocumentService oDocSvc, string sFileName, string sFolderToSearchIn
                                                    , out long lFileId, out long lFileMasterId)
        {
            // Adds the missing separator, e.g. "$/Designs" and "a.ipt" become "$/Designs/a.ipt".
            if (!sFolderToSearchIn.EndsWith("/"))
            {
                sFolderToSearchIn += "/";
            }

            File[] files = oDocSvc.FindLatestFilesByPaths(new string[] { sFolderToSearchIn + sFileName });

            lFileId = files[0].Id;
            lFileMasterId = files[0].MasterId;

            return (lFileId != -1);
        }
        public static bool FileExistsInSpecifiedFolder(DocumentService oDocSvc, string sFileName, string sFolderToSearchIn, out File mFoundFile)
        {
            mFoundFile = null;

            if (!sFolderToSearchIn.EndsWith("/"))
            {
                sFolderToSearchIn += "/";
            }

            File[] files = oDocSvc.FindLatestFilesByPaths(new string[] { sFolderToSearchIn + sFileName });

            // ID -1 is the server's result for a path that does not exist.
            if (files[0].Id == -1)
            {
                return false;
            }

            mFoundFile = files[0];
            return true;
        }

        /// <summary>
        /// Hledání souboru ve vaultu, vrací parametr filesFound
        /// </summary>
        /// <param name="oDocSvc">Document service</param>
        /// <param name="searchConds">Podmínky hledání</param>
        /// <param name="searchSorts">Seřazení</param>
        /// <param name="filesFound">Najdené soubory</param>
        /// <returns>true-nalezen aspoň jeden, false-žádný</returns>
        public static bool FilesFoundInVault(DocumentService oDocSvc, SrchCond[] searchConds, SrchSort[] searchSorts, out File[] filesFound)
        {
            bool bRet = false;
            filesFound = null;

            Folder mFld = oDocSvc.GetFolderRoot();
            List<File> mFls = new List<File>();

            string bookMark = string.Empty;
            SrchStatus status = null;
            while ((status == null) || (mFls.Count < status.TotalHits))
            {
                File[] mHlp = oDocSvc.FindFilesBySearchConditions(searchConds, searchSorts, new long[] { mFld.Id }, true, true, ref bookMark, out status);
                if (mHlp != null)
                {
                    mFls.AddRange(mHlp);
                }
                else { break; }
            }
            if (mFls.Count > 0)
            {
                bRet = true;
                filesFound = mFls.ToArray();
            }

            return bRet;
        }

        /// <summary>
        /// Writes the given property values to a file and checks in a new version. Values mapped to
        /// a writable content source for the file's extension are written into the file content;
        /// other values go straight to the vault properties. Returns the checked-in file, or the
        /// input unchanged when there is nothing to write.
        /// </summary>
        public static File UpdateProperties(Connection vltCn
                                          , File file
                                          , Dictionary<long, object> propDefId_PropVal
                                          , string checkinComment = null)
        {
            File mFile = file;
            string step = "Init";
            bool bCheckedOut = false;
            try
            {
                if (string.IsNullOrWhiteSpace(checkinComment))
                {
                    checkinComment = Resources.UpdateProperties;
                }

                step = "Get content source provider";
                string ext = Path.GetExtension(file.Name).ToLower();
                // The provider chosen is the first whose write sources list this extension; with
                // none, every value is treated as a plain vault property.
                ContentSourceProvider vaultSource = vltCn.ConfigurationManager.GetContentSourceProviders()
                                                    .FirstOrDefault(e => e.WriteSources.Contains(ext));
                if (propDefId_PropVal != null && propDefId_PropVal.Count >= 1)
                {
                    //Create a list for the property write requests
                    List<PropWriteReq> propWriteReqs = new List<PropWriteReq>();

                    //Create a list for the property instance parameters
                    List<PropInstParam> propInstParams = new List<PropInstParam>();

                    step = "Get property info";

                    //Get the PropDefInfo dictionary
                    IEnumerable<PropDefInfo> propDefInfos = vltCn.WebServiceManager.PropertyService
                                                    .GetPropertyDefinitionInfosByEntityClassId("FILE", propDefId_PropVal.Keys.ToArray());

                    //Iterate through the property definition IDs
                    foreach (var item in propDefId_PropVal)
                    {
                        step = "Get property definition";

                        //Retrieve the PropDefInfo for the specified property definition ID
                        PropDefInfo propDefInfo = propDefInfos.FirstOrDefault(e => e.PropDef.Id == item.Key);

                        //Build a list of CtntSrcPropDef for this PropDefInfo
                        List<CtntSrcPropDef> ctntSrcPropDefList = new List<CtntSrcPropDef>();
                        bool contentSourceProvider = false;

                        if (vaultSource != null && propDefInfo.EntClassCtntSrcPropCfgArray != null)
                        {
                            //Get the entity class content source property config
                            foreach (EntClassCtntSrcPropCfg ecsProp in propDefInfo.EntClassCtntSrcPropCfgArray)
                            {
                                //Look in the array of external content source mappings for the current source ID
                                for (int i = 0; i < ecsProp.CtntSrcPropDefArray.Length; i++)
                                {
                                    var ctsProp = ecsProp.CtntSrcPropDefArray[i];
                                    if (ctsProp.CtntSrcId == vaultSource.Id)
                                    {
                                        //If MapDirectionArray contains MappingDirection.Read then ...
                                        if (ecsProp.MapDirectionArray[i] == MappingDirection.Read)
                                        {
                                            contentSourceProvider = true;
                                        }

                                        if (ctsProp.MapDirection == AllowedMappingDirection.ReadAndWrite || ctsProp.MapDirection == AllowedMappingDirection.Write)
                                        {
                                            // One write request per moniker; when two properties
                                            // share a moniker, the first value given wins.
                                            if (!ctntSrcPropDefList.Any(e => e.Moniker == ctsProp.Moniker))
                                            {
                                                ctntSrcPropDefList.Add(ctsProp);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        if (ctntSrcPropDefList.Any())
                        {
                            step = "Prop def";

                            foreach (CtntSrcPropDef prop in ctntSrcPropDefList)
                            {
                                if (!propWriteReqs.Any(e => e.Moniker == prop.Moniker))
                                {
                                    //Create a new PropWriteReq
                                    var pwr = new PropWriteReq
                                    {
                                        CanCreate = prop.CanCreateNew,
                                        Moniker = prop.Moniker,
                                        Val = item.Value
                                    };

                                    //Add it to the list
                                    propWriteReqs.Add(pwr);
                                }
                            }
                            if (!contentSourceProvider)
                            {
                                step = "Update only property if not mapped in Content Source";

                                //Create a new PropInstParam
                                var pip = new PropInstParam
                                {
                                    PropDefId = item.Key,
                                    Val = item.Value
                                };

                                //Add it to the PropInstParamArray
                                propInstParams.Add(pip);
                            }
                        }
                        else
                        {
                            step = "Update only property if Prop is not from Content Source";

                            //Create a new PropInstParam
                            var pip = new PropInstParam
                            {
                                PropDefId = item.Key,
                                Val = item.Value
                            };

                            //Add it to the PropInstParamArray
                            propInstParams.Add(pip);
                        }
                    }

                    //Check if any propWriteReqs or propInstParams
                    if (propWriteReqs.Count != 0 || propInstParams.Count != 0)
                    {
                        step = "Get file association for update";

                        //***************************************************************************************************************
                        //***************************************************************************************************************
                        // Dát pozor, pokud se knihovní soub nachází v odkazu (je v něm zahrnut), tak se zahrne do aktualizace
                        // a uživatelům by to nemuselo chodit :((
                        //***************************************************************************************************************
                        //***************************************************************************************************************

                        //Read the FileAssocParams
                        List<FileAssocParam> fileAssocParamList = new List<FileAssocParam>();
                        // The current associations are read before check-out so check-in can pass
                        // them back unchanged; an empty list at check-in would drop the
                        // references.
                        FileAssocLite[] fileAssocLites = vltCn.WebServiceManager.DocumentService.GetFileAssociationLitesByIds(new long[] { mFile.Id },
                            FileAssocAlg.LatestConsumable, FileAssociationTypeEnum.None, false
                            , FileAssociationTypeEnum.All | FileAssociationTypeEnum.Dependency, false, true, false, true);

                        if (fileAssocLites != null && fileAssocLites.Length != 0)
                        {
                            step = "Read file association lite";
                            foreach (FileAssocLite fal in fileAssocLites)
                            {
                                FileAssocParam newFap = new FileAssocParam
                                {
                                    CldFileId = fal.CldFileId,
                                    ExpectedVaultPath = fal.ExpectedVaultPath,
                                    RefId = fal.RefId,
                                    Source = fal.Source,
                                    Typ = fal.Typ
                                };
                                fileAssocParamList.Add(newFap);
                            }
                        }

                        step = "Checkout file";
                        //Checkout the file
                        file = vltCn.WebServiceManager.DocumentService.CheckoutFile(file.Id
                                                                    , CheckoutFileOptions.Master
                                                                    , Environment.MachineName
                                                                    , file.Name
                                                                    , Resources.CheckoutForPropertyUpdate
                                                                    , out ByteArray byteArray);
                        bCheckedOut = true;


                        ByteArray uploadTicket = null;
                        if (propWriteReqs.Any())
                        {
                            step = "Prepare: Copy file";
                            //Create and populate the PropWriteRequests
                            uploadTicket = new ByteArray();
                            PropWriteResults propWriteResults;
                            PropWriteRequests propWriteRequests = new PropWriteRequests
                            {
                                Requests = propWriteReqs.ToArray()
                            };
                            // CopyFile makes a server-side copy of the checked-out content with
                            // the new values applied, and its ticket becomes the content of the
                            // check-in.
                            uploadTicket.Bytes = vltCn.WebServiceManager.FilestoreService
                                                            .CopyFile(byteArray.Bytes
                                                                    , Path.GetExtension(file.Name)
                                                                    , true
                                                                    , propWriteRequests
                                                                    , out propWriteResults);
                        }

                        if (propInstParams.Any())
                        {
                            step = "Update file property";

                            //Create and populate the PropInstParamArray
                            PropInstParamArray propInstParamArray = new PropInstParamArray();
                            propInstParamArray.Items = propInstParams.ToArray();

                            //Update the file properties
                            vltCn.WebServiceManager.DocumentService.UpdateFileProperties(new long[] { file.MasterId }
                                                                                        , new PropInstParamArray[] { propInstParamArray });
                        }

                        step = "Checkin file";

                        //Checkin the file
                        file = vltCn.WebServiceManager.DocumentService.CheckinUploadedFile(file.MasterId
                                                                            , checkinComment
                                                                            , false
                                                                            , DateTime.Now
                                                                            , fileAssocParamList.ToArray()
                                                                            , null
                                                                            , true
                                                                            , file.Name
                                                                            , file.FileClass
                                                                            , file.Hidden
                                                                            , uploadTicket);
                    }
                }
            }
            catch (Exception e)
            {
                // On failure the check-out made here is undone so the file is not left locked;
                // errors from the undo are ignored so the original error is the one thrown.
                try
                {
                    // Undo check-out the file, only one this method made
                    if (bCheckedOut)
                        vltCn.WebServiceManager.DocumentService.UndoCheckoutFile(file.MasterId, out ByteArray byteArray);
                }
                catch { }

                throw new Exception(AdminMaster.GetExceptionMessage(e
                        , method: MethodBase.GetCurrentMethod()
                        , step: step));
            }

            return file;
        }

        /// <summary>
        /// Same as UpdateProperties, but also pushes the new values into the file's BOM and sends
        /// that BOM with the file-content write and the check-in. With updateByMonikerOnly, BOM
        /// entries are matched by the content-source moniker of each property instead of by the
        /// property definition ID.
        /// </summary>
        public static File UpdatePropertiesAndBOM(Connection vltCn
                                        , File file
                                        , Dictionary<long, object> propDefId_PropVal
                                        , string checkinComment = "Update properties"
                                        , bool updateByMonikerOnly = false)
        {
            File mFile = file;
            string step = "Init";
            bool bCheckedOut = false;
            try
            {
                step = "Get content source provider";
                string ext = Path.GetExtension(file.Name).ToLower();
                ContentSourceProvider vaultSource = vltCn.ConfigurationManager.GetContentSourceProviders()
                                                                .FirstOrDefault(e => e.WriteSources.Contains(ext));
                if (propDefId_PropVal != null && propDefId_PropVal.Count >= 1)
                {
                    //Create a list for the property write requests
                    List<PropWriteReq> propWriteReqs = new List<PropWriteReq>();

                    //Create a list for the property instance parameters
                    List<PropInstParam> propInstParams = new List<PropInstParam>();

                    // Maps each property definition ID to its writable content-source definitions,
                    // for the moniker-only BOM matching below.
                    Dictionary<long, List<CtntSrcPropDef>> ctntSrcPropDefs = new Dictionary<long, List<CtntSrcPropDef>>();

                    step = "Get property info";

                    //Get the PropDefInfo dictionary
                    IEnumerable<PropDefInfo> propDefInfos = vltCn.WebServiceManager.PropertyService
                                                    .GetPropertyDefinitionInfosByEntityClassId("FILE", propDefId_PropVal.Keys.ToArray());

                    //Iterate through the property definition IDs
                    foreach (var targetProp in propDefId_PropVal)
                    {
                        step = "Get property definition";

                        //Retrieve the PropDefInfo for the specified property definition ID
                        PropDefInfo propDefInfo = propDefInfos.FirstOrDefault(e => e.PropDef.Id == targetProp.Key);

                        //Build a list of CtntSrcPropDef for this PropDefInfo
                        List<CtntSrcPropDef> ctntSrcPropDefList = new List<CtntSrcPropDef>();
                        bool contentSourceProvider = false;

                        if (vaultSource != null && propDefInfo.EntClassCtntSrcPropCfgArray != null)
                        {
                            //Get the entity class content source property config
                            foreach (EntClassCtntSrcPropCfg ecsProp in propDefInfo.EntClassCtntSrcPropCfgArray)
                            {
                                //Look in the array of external content source mappings for the current source ID
                                for (int i = 0; i < ecsProp.CtntSrcPropDefArray.Length; i++)
                                {
                                    CtntSrcPropDef ctsProp = ecsProp.CtntSrcPropDefArray[i];
                                    if (ctsProp.CtntSrcId == vaultSource.Id)
                                    {
                                        //If MapDirectionArray contains MappingDirection.Read then ...
                                        if (ecsProp.MapDirectionArray[i] == MappingDirection.Read)
                                        {
                                            contentSourceProvider = true;
                                        }

                                        if (ctsProp.MapDirection == AllowedMappingDirection.ReadAndWrite || ctsProp.MapDirection == AllowedMappingDirection.Write)
                                        {
                                            if (!ctntSrcPropDefList.Any(e => e.Moniker == ctsProp.Moniker))
                                            {
                                                ctntSrcPropDefList.Add(ctsProp);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        if (ctntSrcPropDefList.Any())
                        {
                            ctntSrcPropDefs.Add(targetProp.Key, ctntSrcPropDefList);

                            step = "Prop def";

                            foreach (CtntSrcPropDef prop in ctntSrcPropDefList)
                            {
                                if (!propWriteReqs.Any(e => e.Moniker == prop.Moniker))
                                {
                                    //Create a new PropWriteReq
                                    var pwr = new PropWriteReq
                                    {
                                        CanCreate = prop.CanCreateNew,
                                        Moniker = prop.Moniker,
                                        Val = targetProp.Value
                                    };

                                    //Add it to the list
                                    propWriteReqs.Add(pwr);
                                }
                            }
                            if (!contentSourceProvider)
                            {
                                step = "Update only property if not mapped in Content Source";


                                //Create a new PropInstParam
                                var pip = new PropInstParam
                                {
                                    PropDefId = targetProp.Key,
                                    Val = targetProp.Value
                                };

                                //Add it to the PropInstParamArray
                                propInstParams.Add(pip);
                            }
                        }
                        else
                        {

                            step = "Update only property if Prop is not from Content Source";


                            //Create a new PropInstParam
                            var pip = new PropInstParam
                            {
                                PropDefId = targetProp.Key,
                                Val = targetProp.Value
                            };

                            //Add it to the PropInstParamArray
                            propInstParams.Add(pip);
                        }
                    }

                    //Check if any propWriteReqs or propInstParams
                    if (propWriteReqs.Count != 0 || propInstParams.Count != 0)
                    {
                        step = "Get file association for update";

                        //***************************************************************************************************************
                        //***************************************************************************************************************
                        // Dát pozor, pokud se knihovní soub nachází v odkazu (je v něm zahrnut), tak se zahrne do aktualizace
                        // a uživatelům by to nemuselo chodit :((
                        //***************************************************************************************************************
                        //***************************************************************************************************************

                        //Read the FileAssocParams
                        List<FileAssocParam> fileAssocParamList = new List<FileAssocParam>();
                        FileAssocLite[] fileAssocLites = vltCn.WebServiceManager.DocumentService.GetFileAssociationLitesByIds(new long[] { mFile.Id },
                            FileAssocAlg.LatestConsumable, FileAssociationTypeEnum.None, false
                            , FileAssociationTypeEnum.All | FileAssociationTypeEnum.Dependency, false, true, false, true);

                        if (fileAssocLites != null && fileAssocLites.Length != 0)
                        {
                            step = "Read file association lite";

                            foreach (FileAssocLite fal in fileAssocLites)
                            {
                                FileAssocParam newFap = new FileAssocParam
                                {
                                    CldFileId = fal.CldFileId,
                                    ExpectedVaultPath = fal.ExpectedVaultPath,
                                    RefId = fal.RefId,
                                    Source = fal.Source,
                                    Typ = fal.Typ
                                };
                                fileAssocParamList.Add(newFap);
                            }
                        }

                        step = "Checkout file";

                        //Checkout the file
                        file = vltCn.WebServiceManager.DocumentService.CheckoutFile(file.Id
                                                                    , CheckoutFileOptions.Master
                                                                    , Environment.MachineName
                                                                    , file.Name
                                                                    , Resources.CheckoutForPropertyUpdate
                                                                    , out ByteArray byteArray);
                        bCheckedOut = true;

                        ByteArray uploadTicket = null;
                        BOM bom = null;

                        if (propWriteReqs.Any() || propInstParams.Any())
                        {
                            step = "Read old properties";

                            // Component properties tie monikers and property definition IDs to BOM
                            // entries; they are read from the version before check-out.
                            CompProp[] oldCompProp = vltCn.WebServiceManager.DocumentService
                                                .GetComponentProperties(mFile.Id, null);

                            step = "Get bom";

                            //Update BOM properties
                            bom = vltCn.WebServiceManager.DocumentService.GetBOMByFileId(file.Id);
                            if (bom != null)
                            {
                                step = "Update properties in BOM";

                                foreach (long propDefId in propDefId_PropVal.Keys)
                                {
                                    if (updateByMonikerOnly)
                                    {
                                        // Aktualizace/přidání s ohledem pouze na moniker.
                                        // Řeším problém, že EPDM - mnou použitý datový zdroj, nepropisuje do BOM

                                        List<CtntSrcPropDef> spdDefs;
                                        // Only properties with writable content-source mappings
                                        // take part in moniker-only matching; the others are
                                        // skipped here.
                                        if (ctntSrcPropDefs.TryGetValue(propDefId, out spdDefs))
                                        {
                                            foreach (var spdDef in spdDefs)
                                            {
                                                foreach (var oldProp in oldCompProp.Where(e => e.Moniker == spdDef.Moniker))
                                                {
                                                    FillCompValuesAccordingPropertyDef(propDefId_PropVal, ref step, ref bom, propDefId, oldProp);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        foreach (var oldProp in oldCompProp.Where(e => e.PropDefId == propDefId))
                                        {
                                            FillCompValuesAccordingPropertyDef(propDefId_PropVal, ref step, ref bom, propDefId, oldProp);
                                        }
                                    }
                                }
                            }
                        }

                        if (propWriteReqs.Any())
                        {
                            step = "Prepare: Copy file";

                            //Create and populate the PropWriteRequests
                            uploadTicket = new ByteArray();
                            PropWriteResults propWriteResults;
                            PropWriteRequests propWriteRequests = new PropWriteRequests
                            {
                                Bom = bom,
                                Requests = propWriteReqs.ToArray()
                            };

                            // The changed BOM goes with the write request so the copied content
                            // carries it too.
                            uploadTicket.Bytes = vltCn.WebServiceManager.FilestoreService
                                                  .CopyFile(byteArray.Bytes
                                                          , Path.GetExtension(file.Name)
                                                          , true
                                                          , propWriteRequests
                                                          , out propWriteResults);
                        }

                        if (propInstParams.Any())
                        {
                            step = "Update file property";

                            //Create and populate the PropInstParamArray
                            PropInstParamArray propInstParamArray = new PropInstParamArray();
                            propInstParamArray.Items = propInstParams.ToArray();

                            //Update the file properties
                            vltCn.WebServiceManager.DocumentService.UpdateFileProperties(new long[] { file.MasterId }
                                                                                        , new PropInstParamArray[] { propInstParamArray });
                        }

                        step = "Checkin file";
                        //Checkin the file
                        file = vltCn.WebServiceManager.DocumentService.CheckinUploadedFile(file.MasterId
                                                                            , checkinComment
                                                                            , false
                                                                            , DateTime.Now
                                                                            , fileAssocParamList.ToArray()
                                                                            , bom
                                                                            , true
                                                                            , file.Name
                                                                            , file.FileClass
                                                                            , file.Hidden
                                                                            , uploadTicket);
                    }
                }
            }
            catch (Exception e)
            {
                try
                {
                    // Undo check-out the file, only one this method made
                    if (bCheckedOut)
                        vltCn.WebServiceManager.DocumentService.UndoCheckoutFile(file.MasterId, out ByteArray byteArray);
                }
                catch { }

                throw new Exception(AdminMaster.GetExceptionMessage(e
                        , method: MethodBase.GetCurrentMethod()
                        , step: step));
            }

            return file;
        }

        /// <summary>
        /// Sets the top-level component value (CompId 0) for oldProp's moniker in bom. Adds a
        /// string BOM property when the moniker is missing, and adds a value row when the property
        /// exists but has no top-level value. Null values are stored as empty strings.
        /// </summary>
        private static void FillCompValuesAccordingPropertyDef(Dictionary<long, object> propDefId_PropVal, ref string step, ref BOM bom, long propDefId, CompProp oldProp)
        {
            IEnumerable<BOMProp> bomProps = bom.PropArray.Where(e => e.Moniker.Equals(oldProp.Moniker));
            if (bomProps != null)
            {
                //Update BOM single property
                if (bomProps.Count() == 0)
                {
                    // Add BOM property

                    step = "Add BOM property";
                    // New IDs are one above the current maximum, e.g. property IDs up to 12 give
                    // 13. Max throws when the array is empty.
                    long maxPropId = bom.PropArray.Max(e => e.Id);
                    BOMProp prop = new BOMProp()
                    {
                        Id = ++maxPropId,
                        Moniker = oldProp.Moniker,
                        Name = oldProp.DispName,
                        DispName = oldProp.DispName,
                        Typ = PropertyTypeEnum.STRING
                    };

                    List<BOMProp> propLst = bom.PropArray.ToList();
                    propLst.Add(prop);
                    bom.PropArray = propLst.ToArray();

                    step = "Update component properties";
                    long maxBomAttrId = bom.CompAttrArray.Max(e => e.Id);
                    BOMCompAttr bomAttr = new BOMCompAttr()
                    {
                        Id = ++maxBomAttrId,
                        CompId = 0,
                        PropId = maxPropId,
                        Val = propDefId_PropVal[propDefId] == null ? string.Empty : propDefId_PropVal[propDefId].ToString()
                    };

                    List<BOMCompAttr> bomAttrLst = bom.CompAttrArray.ToList();
                    bomAttrLst.Add(bomAttr);
                    bom.CompAttrArray = bomAttrLst.ToArray();
                }
                else
                {
                    bool updateSingle = true;

                    foreach (BOMProp prop in bomProps)
                    {
                        for (int i = 0; i < bom.CompAttrArray.Length; i++)
                        {
                            // Only component 0, the top level, is changed; values on child
                            // components are left alone.
                            if (bom.CompAttrArray[i].CompId == 0 && bom.CompAttrArray[i].PropId == prop.Id)
                            {
                                bom.CompAttrArray[i].Val = propDefId_PropVal[propDefId] == null ? string.Empty : propDefId_PropVal[propDefId].ToString();
                                updateSingle = false;
                            }
                        }
                    }
                    // No top-level value was found for any matching property, so one is added for
                    // the last match.
                    if (updateSingle)
                    {
                        BOMProp lastBomProp = bomProps.LastOrDefault();

                        step = "Update component properties";
                        long maxBomAttrId = bom.CompAttrArray.Max(e => e.Id);
                        BOMCompAttr bomAttr = new BOMCompAttr()
                        {
                            Id = ++maxBomAttrId,
                            CompId = 0,
                            PropId = lastBomProp.Id,
                            Val = propDefId_PropVal[propDefId] == null ? string.Empty : propDefId_PropVal[propDefId].ToString()
                        };

                        List<BOMCompAttr> bomAttrLst = bom.CompAttrArray.ToList();
                        bomAttrLst.Add(bomAttr);
                        bom.CompAttrArray = bomAttrLst.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when any content-source mapping of this property for the given provider
        /// has the Read direction, meaning the vault takes the value from the file; otherwise true,
        /// including when the property has no mappings.
        /// </summary>
        private static bool UpdateProperties(PropDefInfo propDefInfo, ContentSourceProvider vaultSource)
        {
            try
            {
                bool bRet = true;

                if (propDefInfo != null && propDefInfo.EntClassCtntSrcPropCfgArray != null && propDefInfo.EntClassCtntSrcPropCfgArray.Count() > 0)
                {
                    foreach (EntClassCtntSrcPropCfg entCntSrv in propDefInfo.EntClassCtntSrcPropCfgArray)
                    {
                        if (entCntSrv.CtntSrcPropDefArray != null && entCntSrv.CtntSrcPropDefArray.Length != 0)
                        {
                            int iCnt = entCntSrv.CtntSrcPropDefArray.Length;
                            for (int i = 0; i < iCnt; i++)
                            {
                                if (entCntSrv.CtntSrcPropDefArray[i].CtntSrcId.Equals(vaultSource.Id) && entCntSrv.MapDirectionArray[i] == MappingDirection.Read)
                                {
                                    bRet = false;
                                }
                            }
                        }
                    }
                }
                return bRet;
            }
            catch (Exception e)
            {
                throw new Exception(AdminMaster.GetExceptionMessage(e
                        , method: MethodBase.GetCurrentMethod()
                        , step: null));
            }
        }

        /// <summary>
        /// Marked obsolete as an error, so any call fails to compile. This variant never sends
        /// vault-only values for properties that also have a writable content-source mapping.
        /// </summary>
        [Obsolete("Použít \"UpdateProperties\",", true)]
        public static File UpdateProperties2(Connection vltCn
                                                        , File file
                                                        , Dictionary<long, object> propDefId_PropVal
                                                        , string checkinComment = "Update properties")
        {
            File mFile = file;
            string step = "Init";
            bool bCheckedOut = false;
            try
            {
                step = "Get content source provider";
                string ext = Path.GetExtension(file.Name).ToLower();
                ContentSourceProvider vaultSource = vltCn.ConfigurationManager.GetContentSourceProviders()
                                                                .FirstOrDefault(e => e.WriteSources.Contains(ext));
                if (propDefId_PropVal != null && propDefId_PropVal.Count >= 1)
                {
                    //Create a list for the property write requests
                    List<PropWriteReq> propWriteReqs = new List<PropWriteReq>();

                    //Create a list for the property instance parameters
                    List<PropInstParam> propInstParams = new List<PropInstParam>();

                    step = "Get property info";

                    //Get the PropDefInfo dictionary
                    IEnumerable<PropDefInfo> propDefInfos = vltCn.WebServiceManager.PropertyService
                                                    .GetPropertyDefinitionInfosByEntityClassId("FILE", propDefId_PropVal.Keys.ToArray());

                    //Iterate through the property definition IDs
                    foreach (var item in propDefId_PropVal)
                    {
                        step = "Get property definition";

                        //Retrieve the PropDefInfo for the specified property definition ID
                        PropDefInfo propDefInfo = propDefInfos.FirstOrDefault(e => e.PropDef.Id == item.Key);

                        //Build a list of CtntSrcPropDef for this PropDefInfo
                        List<CtntSrcPropDef> ctntSrcPropDefList = new List<CtntSrcPropDef>();

                        if (vaultSource != null && propDefInfo.EntClassCtntSrcPropCfgArray != null)
                        {
                            //Get the entity class content source property config
                            foreach (EntClassCtntSrcPropCfg ecsProp in propDefInfo.EntClassCtntSrcPropCfgArray)
                            {
                                var ctsProps = ecsProp.CtntSrcPropDefArray;
                                //Look in the array of external content source mappings for the current source ID
                                for (int i = 0; i < ctsProps.Length; i++)
                                {
                                    var ctsProp = ecsProp.CtntSrcPropDefArray[i];
                                    if (ctsProp.CtntSrcId == vaultSource.Id)
                                    {
                                        if (ctsProp.MapDirection == AllowedMappingDirection.ReadAndWrite || ctsProp.MapDirection == AllowedMappingDirection.Write)
                                        {
                                            if (!ctntSrcPropDefList.Any(e => e.Moniker == ctsProp.Moniker))
                                            {
                                                ctntSrcPropDefList.Add(ctsProp);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        if (ctntSrcPropDefList.Any())
                        {
                            step = "Prop def";

                            foreach (CtntSrcPropDef prop in ctntSrcPropDefList)
                            {
                                if (!propWriteReqs.Any(e => e.Moniker == prop.Moniker))
                                {
                                    //Create a new PropWriteReq
                                    var pwr = new PropWriteReq
                                    {
                                        CanCreate = prop.CanCreateNew,
                                        Moniker = prop.Moniker,
                                        Val = item.Value
                                    };

                                    //Add it to the list
                                    propWriteReqs.Add(pwr);
                                }
                            }
                        }
                        else
                        {
                            step = "Update only property if Prop is not from Content Source";

                            //Create a new PropInstParam
                            var pip = new PropInstParam
                            {
                                PropDefId = item.Key,
                                Val = item.Value
                            };

                            //Add it to the PropInstParamArray
                            propInstParams.Add(pip);
                        }
                    }

                    //Check if any propWriteReqs or propInstParams
                    if (propWriteReqs.Count != 0 || propInstParams.Count != 0)
                    {
                        step = "Get file association for update";

                        //***************************************************************************************************************
                        //***************************************************************************************************************
                        // Dát pozor, pokud se knihovní soub nachází v odkazu (je v něm zahrnut), tak se zahrne do aktualizace
                        // a uživatelům by to nemuselo chodit :((
                        //***************************************************************************************************************
                        //***************************************************************************************************************

                        //Read the FileAssocParams
                        List<FileAssocParam> fileAssocParamList = new List<FileAssocParam>();
                        FileAssocLite[] fileAssocLites = vltCn.WebServiceManager.DocumentService.GetFileAssociationLitesByIds(new long[] { mFile.Id },
                            FileAssocAlg.LatestConsumable, FileAssociationTypeEnum.None, false
                            , FileAssociationTypeEnum.All | FileAssociationTypeEnum.Dependency, false, true, false, true);

                        if (fileAssocLites != null && fileAssocLites.Length != 0)
                        {
                            step = "Read file association lite";

                            foreach (FileAssocLite fal in fileAssocLites)
                            {
                                FileAssocParam newFap = new FileAssocParam
                                {
                                    CldFileId = fal.CldFileId,
                                    ExpectedVaultPath = fal.ExpectedVaultPath,
                                    RefId = fal.RefId,
                                    Source = fal.Source,
                                    Typ = fal.Typ
                                };
                                fileAssocParamList.Add(newFap);
                            }
                        }

                        step = "Checkout file";
                        //Checkout the file
                        file = vltCn.WebServiceManager.DocumentService.CheckoutFile(file.Id
                                                                    , CheckoutFileOptions.Master
                                                                    , Environment.MachineName
                                                                    , file.Name
                                                                    , "Checkout for property update"
                                                                    , out ByteArray byteArray);
                        bCheckedOut = true;


                        ByteArray uploadTicket = null;
                        if (propWriteReqs.Any())
                        {
                            step = "Prepare: Copy file";
                            //Create and populate the PropWriteRequests
                            uploadTicket = new ByteArray();
                            PropWriteResults propWriteResults;
                            PropWriteRequests propWriteRequests = new PropWriteRequests
                            {
                                Bom = null,
                                Requests = propWriteReqs.ToArray()
                            };

                            uploadTicket.Bytes = vltCn.WebServiceManager.FilestoreService
                                                            .CopyFile(byteArray.Bytes
                                                                    , Path.GetExtension(file.Name)
                                                                    , true
                                                                    , propWriteRequests
                                                                    , out propWriteResults);
                        }

                        if (propInstParams.Any())
                        {
                            step = "Update file property";

                            //Create and populate the PropInstParamArray
                            PropInstParamArray propInstParamArray = new PropInstParamArray();
                            propInstParamArray.Items = propInstParams.ToArray();

                            //Update the file properties
                            vltCn.WebServiceManager.DocumentService.UpdateFileProperties(new long[] { file.MasterId }
                                                                                        , new PropInstParamArray[] { propInstParamArray });
                        }

                        step = "Checkin file";

                        //Checkin the file
                        file = vltCn.WebServiceManager.DocumentService.CheckinUploadedFile(file.MasterId
                                                                            , checkinComment
                                                                            , false
                                                                            , DateTime.Now
                                                                            , fileAssocParamList.ToArray()
                                                                            , null
                                                                            , true
                                                                            , file.Name
                                                                            , file.FileClass
                                                                            , file.Hidden
                                                                            , uploadTicket);
                    }
                }
            }
            catch (Exception e)
            {
                try
                {
                    // Undo check-out the file, only one this method made
                    if (bCheckedOut)
                        vltCn.WebServiceManager.DocumentService.UndoCheckoutFile(file.MasterId, out ByteArray byteArray);
                }
                catch { }
                throw new Exception(AdminMaster.GetExceptionMessage(e
                        , method: MethodBase.GetCurrentMethod()
                        , step: step));
            }

            return file;
        }
    }
}
