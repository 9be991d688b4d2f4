/*
 * Records when an action last ran and decides from that record whether it is due again. The time
 * is stored either as a named vault option or as a small text file in the vault, chosen once at
 * construction through SaveAs. SetTimeStamp writes the current time, GetTimeStamp reads it back as
 * a DateTime, and DeleteTimeStamp removes it. IsTimeToAction compares the stored time with a
 * schedule mode and an optional time window. Every check calls GetTimeStamp again, so each one
 * makes a fresh server round trip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.DataManagement.Client.Framework.Currency;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;

namespace Ixsato.EVVETIA.Common4VLT
{
    /// <summary>
    /// An instance serves one storage kind, because SaveAs can only be set in the constructor;
    /// every read, write and delete switches on it.
    /// </summary>
    public class TimeStamp
    {
        /// <summary>
        /// VaultOption keeps the formatted time as the value of the option named by
        /// SaveAsVaultOptionName, and File keeps it as the content of the vault file at
        /// SaveAsVaultFullFileName.
        /// </summary>
        public enum SaveAsEnum
        {
            VaultOption = 0,    //Vault Saved Option
            File = 1,           // txt file
        }

        /// <summary>
        /// In IsTimeToAction, timeLimit is read as minutes or hours for the Period modes and as an
        /// hour of the day for Daily and DayOfWeek; OnJobProcessorActivity is always due and
        /// Disabled never is.
        /// </summary>
        public enum EvaluateTimeStampMode
        {
            Disabled,
            Daily,
            PeriodInMinutes,
            PeriodInHours,
            DayOfWeek,
            OnJobProcessorActivity,
        }

        /// <summary>
        /// The values are powers of two in the order of System.DayOfWeek, with Sunday as 1, so
        /// several days can be combined into one mask with a bitwise OR.
        /// </summary>
        public enum TimeStampDayOfWeek
        {

            Monday = 2,
            Tuesday = 4,
            Wednesday = 8,
            Thursday = 16,
            Friday = 32,
            Saturday = 64,
            Sunday = 1
        }



        const string TimeStampFileName = "ASC.TimeStamp.txt";
        private Connection VaultConnection { get; set; }
        private Folder SaveTimeStampInFolder { get; set; }
        private SaveAsEnum _SaveAs;
        public SaveAsEnum SaveAs { get { return _SaveAs; } private set { _SaveAs = value; } }
        private bool _saveAsHiddenFile = false;
        public bool SaveAsHiddenFile { get { return _saveAsHiddenFile; } set { _saveAsHiddenFile = value; } }

        private string _fileName = TimeStampFileName;
        /// <summary>
        /// The default comes from resources and does not go through the setter, so
        /// SaveTimeStampInFolder stays null until the property is assigned.
        /// </summary>
        private string _SaveAsVaultFullFileName = Properties.Resources.VaultTimeStampFullFileName;
        public string SaveAsVaultFullFileName
        {
            get { return _SaveAsVaultFullFileName; }
            set
            {
                // For "$/Config/ASC.TimeStamp.txt" the last slash is at index 8, so _fileName
                // becomes "ASC.TimeStamp.txt" and the folder is "$/Config".
                int idxSlash = value.LastIndexOf('/');
                if (string.IsNullOrWhiteSpace(value) ||
                   !value.StartsWith("$/") ||
                   idxSlash < 0 || idxSlash > value.Length)
                {
                    throw new Exception(Properties.Resources.InvalidVaultFullFileName + ": " + value);
                }
                else
                {
                    _fileName = value.Substring(idxSlash + 1);
                    FolderPathAbsolute path = new FolderPathAbsolute(value.Substring(0, idxSlash));
                    // Assigning this property contacts the server and creates any missing folders,
                    // so VaultConnection must already be set; the last folder returned is taken as
                    // the storage folder.
                    Dictionary<FolderPathAbsolute, Folder> dic = VaultConnection.FolderManager.EnsureFolderPathsExist(new FolderPathAbsolute[] { path }, null);
                    SaveTimeStampInFolder = dic.Values.LastOrDefault();
                }
                _SaveAsVaultFullFileName = value;
            }
        }

        private string _SaveAsVaultOptionName;
        public string SaveAsVaultOptionName { get { return _SaveAsVaultOptionName; } set { _SaveAsVaultOptionName = value; } }

        private string _createUserName;

        public string SaveAsName
        {
            // Returns the name of whichever store is active, for example for use in messages.
            get { return (SaveAs == SaveAsEnum.VaultOption) ? SaveAsVaultOptionName : SaveAsVaultFullFileName; }
        }

        /// <summary>
        /// Writing and parsing use this same format, so a value written with a different format
        /// reads back as DateTime.MinValue.
        /// </summary>
        public string TimeStampFormat { get { return Properties.Resources.TimeStampFormat; } }

        public string CreateUserName { get { return _createUserName; } private set { _createUserName = value; } }

        public TimeStamp(Connection vaultConnection, SaveAsEnum saveAs)
        {
            VaultConnection = vaultConnection;
            SaveAs = saveAs;
            // Overrides the field's false default, so uploaded timestamp files are hidden unless a
            // caller changes this.
            SaveAsHiddenFile = true;
            SaveAsVaultOptionName = Properties.Resources.VaultTimeStampOptionName;
            CreateUserName = string.Empty;
        }

        private void ThrowUnsupportedSaveAsEnum()
        {
            throw new Exception(Properties.Resources.UnsupportedSaveAsEnum + SaveAs.ToString());
        }

        public void SetTimeStamp()
        {
            SetTimeStamp(DateTime.Now);
        }

        public void SetTimeStamp(DateTime timeStamp)
        {
            // The format is applied before branching, so both stores hold identical text.
            string timeStampString = timeStamp.ToString(TimeStampFormat);

            switch (SaveAs)
            {
                case SaveAsEnum.VaultOption:
                    // Writing a vault option requires the single resource-defined permission; the
                    // first result of the check decides, and without it the method throws instead
                    // of writing.
                    if (VaultConnection.WebServiceManager.KnowledgeVaultService.CheckRolePermissions(new[] { Properties.Resources.MinAdminSecurityGroupForTimeStampOption }).FirstOrDefault())
                    {
                        VaultConnection.WebServiceManager.KnowledgeVaultService.SetVaultOption(SaveAsVaultOptionName, timeStampString);
                    }
                    else
                    {
                        throw new Exception(VaultConnection.UserName + Properties.Resources.UserHasntAdminPrivileges);
                    }
                    break;

                case SaveAsEnum.File:
                    // The formatted string is encoded as ASCII and wrapped in a stream, which is
                    // used for the upload in either branch.
                    byte[] bytes = System.Text.Encoding.ASCII.GetBytes(timeStampString);
                    System.IO.Stream bitsStream = new System.IO.MemoryStream(bytes);

                    Autodesk.Connectivity.WebServices.FileTransferHeader fileTransferHeader = new Autodesk.Connectivity.WebServices.FileTransferHeader();
                    // The header describes the next UploadFilePart call on FilestoreService as a
                    // single, complete, uncompressed part of bytes.Length bytes.
                    VaultConnection.WebServiceManager.FilestoreService.FileTransferHeaderValue = fileTransferHeader;
                    fileTransferHeader.Identity = Guid.NewGuid();
                    fileTransferHeader.Extension = System.IO.Path.GetExtension(_fileName);
                    fileTransferHeader.Vault = VaultConnection.Vault;
                    fileTransferHeader.Compression = Autodesk.Connectivity.WebServices.Compression.None;
                    fileTransferHeader.UncompressedSize = bytes.Length;
                    fileTransferHeader.IsComplete = true;
                    Autodesk.Connectivity.WebServices.File outFile = null;



                    if (GetFile(out outFile))
                    {
                        Autodesk.Connectivity.WebServices.ByteArray bArray = null;
                        // A file left checked out is released first and then looked up again, so
                        // that the checkout below uses the latest file Id.
                        if (outFile.CheckedOut)
                        {
                            VaultConnection.WebServiceManager.DocumentService.UndoCheckoutFile(outFile.MasterId, out bArray);
                            GetFile(out outFile);
                        }

                        outFile = VaultConnection.WebServiceManager.DocumentService.CheckoutFile(outFile.Id, Autodesk.Connectivity.WebServices.CheckoutFileOptions.None, Environment.MachineName, string.Empty, string.Empty, out bArray);
                        byte[] uploadticket = VaultConnection.WebServiceManager.FilestoreService.UploadFilePart(bitsStream);
                        Autodesk.Connectivity.WebServices.ByteArray byteArray = new Autodesk.Connectivity.WebServices.ByteArray { Bytes = uploadticket };
                        // The checkin passes timeStamp as its date and SaveAsHiddenFile as the
                        // hidden flag, and it creates a new version each time the stamp is
                        // written.
                        outFile = VaultConnection.WebServiceManager.DocumentService.CheckinUploadedFile(outFile.MasterId, "Check-in from EVVETIA", false, timeStamp, null, null, false, _fileName, Autodesk.Connectivity.WebServices.FileClassification.None, SaveAsHiddenFile, byteArray);

                        // Only the newest version is kept, so repeated stamping does not build up
                        // history.
                        DeleteOldFileVersions(outFile.MasterId);
                    }
                    else  //this is only needed if the file we check doesn't exist in vault.
                    {
                        // When SaveAsVaultFullFileName was never assigned, a new file goes to the
                        // vault root folder under the default name.
                        if (SaveTimeStampInFolder == null) SaveTimeStampInFolder = VaultConnection.FolderManager.RootFolder;

                        var upResult = new Autodesk.Connectivity.WebServices.ByteArray();
                        upResult.Bytes = new byte[bytes.Length];
                        upResult.Bytes = VaultConnection.WebServiceManager.FilestoreService.UploadFilePart(bitsStream);

                        outFile = VaultConnection.WebServiceManager.DocumentService.AddUploadedFile(SaveTimeStampInFolder.Id, _fileName, "From EVVETIA", timeStamp, null, null, Autodesk.Connectivity.WebServices.FileClassification.None, SaveAsHiddenFile, upResult);
                    }

                    bitsStream.Dispose();
                    break;

                default:
                    ThrowUnsupportedSaveAsEnum();
                    break;
            }
        }

        /// <summary>
        /// Deletes every version of the file except the one with the highest VerNum.
        /// </summary>
        private void DeleteOldFileVersions(long masterId)
        {
            Autodesk.Connectivity.WebServices.FileArray fileArray = VaultConnection.WebServiceManager.DocumentService.GetFilesByMasterIds(new long[] { masterId }).FirstOrDefault();

            if (fileArray.Files.Length > 1)
            {
                // With versions 1, 2 and 3 the Ids are ordered 3, 2, 1; the copy skips the first,
                // so versions 2 and 1 are deleted.
                var ids = fileArray.Files.OrderByDescending(f => f.VerNum).Select(f => f.Id).ToArray();
                long[] fileVersionsToDelete = new long[ids.Length - 1];
                Array.Copy(ids, 1, fileVersionsToDelete, 0, fileVersionsToDelete.Length);
                // Administrators use the unconditional delete call and other users the regular
                // one.
                if (PermissionMaster.UserIsAdministrator(VaultConnection))
                {
                    VaultConnection.WebServiceManager.DocumentService.DeleteFileVersionsUnconditional(fileVersionsToDelete);
                }
                else
                {
                    VaultConnection.WebServiceManager.DocumentService.DeleteFileVersions(fileVersionsToDelete);
                }
            }
        }

        /// <summary>
        /// Returns DateTime.MinValue when no stamp exists or the stored text does not match
        /// TimeStampFormat, which makes any period check treat the action as overdue.
        /// </summary>
        public DateTime GetTimeStamp()
        {
            DateTime timeStamp = DateTime.MinValue;
            string timeStampString = null;
            // Cleared on every read and filled only in File mode from the creator of the latest
            // file version.
            CreateUserName = string.Empty;

            switch (SaveAs)
            {
                case SaveAsEnum.VaultOption:
                    timeStampString = VaultConnection.WebServiceManager.KnowledgeVaultService.GetVaultOption(SaveAsVaultOptionName);
                    break;

                case SaveAsEnum.File:
                    Autodesk.Connectivity.WebServices.File outFile = null;
                    if (GetFile(out outFile))
                    {
                        CreateUserName = outFile.CreateUserName;
                        var actions = VaultConnection.WebServiceManager.DocumentService.GetDownloadTicketsByFileIds(new long[] { outFile.Id }).FirstOrDefault();
                        // The requested byte range is derived from the length of TimeStampFormat,
                        // since the file content is a single formatted timestamp.
                        using (System.IO.Stream bitsStream = VaultConnection.WebServiceManager.FilestoreService.DownloadFilePart(actions.Bytes, 0, TimeStampFormat.Length - 1, true))
                        {
                            timeStampString = (new System.IO.StreamReader(bitsStream)).ReadToEnd();
                        }
                    }
                    break;

                default:
                    ThrowUnsupportedSaveAsEnum();
                    break;
            }

            // A null format provider makes parsing use the current culture.
            if (DateTime.TryParseExact(timeStampString, TimeStampFormat, null, System.Globalization.DateTimeStyles.None, out DateTime tryTimeStamp))
            {
                timeStamp = tryTimeStamp;
            }

            return timeStamp;
        }

        public void DeleteTimeStamp()
        {
            switch (SaveAs)
            {
                case SaveAsEnum.VaultOption:
                    if (VaultConnection.WebServiceManager.KnowledgeVaultService.CheckRolePermissions(new[] { Properties.Resources.MinAdminSecurityGroupForTimeStampOption }).FirstOrDefault())
                    {
                        // Passing null as the value is how the option is cleared, and the same
                        // permission check as for writing applies.
                        VaultConnection.WebServiceManager.KnowledgeVaultService.SetVaultOption(SaveAsVaultOptionName, null);
                    }
                    else
                    {
                        throw new Exception(VaultConnection.UserName + Properties.Resources.UserHasntAdminPrivileges);
                    }
                    break;

                case SaveAsEnum.File:
                    Autodesk.Connectivity.WebServices.File outFile = null;
                    if (GetFile(out outFile))
                    {
                        if (PermissionMaster.UserIsAdministrator(VaultConnection))
                        {
                            // The whole file is deleted by master Id from its own folder;
                            // administrators use the unconditional variant.
                            VaultConnection.WebServiceManager.DocumentService.DeleteFilesFromFolderUnconditional(new long[] { outFile.MasterId }, outFile.FolderId);
                        }
                        else
                        {
                            VaultConnection.WebServiceManager.DocumentService.DeleteFilesFromFolder(new long[] { outFile.MasterId }, outFile.FolderId);
                        }
                    }
                    break;

                default:
                    ThrowUnsupportedSaveAsEnum();
                    break;
            }
        }

        /// <summary>
        /// Looks up the latest file at SaveAsVaultFullFileName and returns true only when a result
        /// with a positive Id comes back; other results count as not found.
        /// </summary>
        private bool GetFile(out Autodesk.Connectivity.WebServices.File file)
        {
            file = null;
            Autodesk.Connectivity.WebServices.File[] outFiles = VaultConnection.WebServiceManager.DocumentService.FindLatestFilesByPaths(new string[] { SaveAsVaultFullFileName });
            if (outFiles != null && outFiles.Any() && outFiles.FirstOrDefault().Id > 0)
            {
                file = outFiles.FirstOrDefault();
            }
            return (file != null);
        }

        /// <summary>
        /// With a stamp of 10:00 and periodInSeconds 3600, this is true only after 11:00; a missing
        /// stamp (MinValue) makes it true at once.
        /// </summary>
        public bool TimeIsOut(double periodInSeconds)
        {
            DateTime tStamp = GetTimeStamp();
            DateTime tNow = DateTime.Now;
            DateTime tLimit = tStamp.AddSeconds(periodInSeconds);
            return (tNow > tLimit);
        }

        /// <summary>
        /// Only the schedule is checked here; the overload with lenghtTimeWindow also limits how
        /// long after the due time an action may start.
        /// </summary>
        public bool IsTimeToAction(EvaluateTimeStampMode evaluateTimeStampMode, double timeLimit = 0, TimeStampDayOfWeek daysWeek = 0)
        {
            bool isTimeToAct = false;
            switch (evaluateTimeStampMode)
            {
                case EvaluateTimeStampMode.Disabled:
                    isTimeToAct = false;
                    break;

                case EvaluateTimeStampMode.OnJobProcessorActivity:
                    isTimeToAct = true;
                    break;

                case EvaluateTimeStampMode.PeriodInMinutes:
                    // For example, timeLimit 15 gives 900 seconds.
                    if (TimeIsOut(timeLimit * 60))
                    {
                        isTimeToAct = true;
                    }
                    break;

                case EvaluateTimeStampMode.PeriodInHours:
                    if (TimeIsOut(timeLimit * 60 * 60))
                    {
                        isTimeToAct = true;
                    }
                    break;

                case EvaluateTimeStampMode.Daily:
                    isTimeToAct = TimeIsOutByHour(timeLimit);
                    break;

                case EvaluateTimeStampMode.DayOfWeek:
                    DateTime dt = DateTime.Now; ;
                    // DayOfWeek counts from Sunday as 0, so Sunday maps to 2^0 = 1 and Wednesday
                    // (3) to 8, matching TimeStampDayOfWeek.
                    TimeStampDayOfWeek doW = (TimeStampDayOfWeek)(int)Math.Pow(2, (int)dt.DayOfWeek);
                    // It is due only when today's bit is in daysWeek; with the default mask of 0
                    // no day matches.
                    if (doW == (daysWeek & doW))
                        isTimeToAct = TimeIsOutByHour(timeLimit);
                    else
                        isTimeToAct = false;
                    break;

                default:
                    throw new Exception(Properties.Resources.TimeStampTimeToActionModeIsUnknown);
            }
            return isTimeToAct;
        }

        public bool IsTimeToAction(out bool updateTimeStamp, EvaluateTimeStampMode evaluateTimeStampMode, double timeLimit = 0, int lenghtTimeWindow = 0, TimeStampDayOfWeek daysWeek = 0)
        {
            // updateTimeStamp reports whether the schedule is due, so callers can write a new
            // stamp even when the window has already closed and the method returns false.
            updateTimeStamp = IsTimeToAction(evaluateTimeStampMode, timeLimit, daysWeek);
            return (updateTimeStamp ? InTimeToAction(evaluateTimeStampMode, timeLimit, lenghtTimeWindow) : false);
        }

        /// <summary>
        /// Returns whether now is still inside the window of lenghtTimeWindow minutes that starts
        /// at the due time; a window of zero or less imposes no limit.
        /// </summary>
        private bool InTimeToAction(EvaluateTimeStampMode evaluateTimeStampMode, double timeLimit, int lenghtTimeWindow)
        {
            //Se lenghtTimeWindow não está definido, então será sempre verdade
            if (lenghtTimeWindow <= 0)
            {
                return true;
            }

            DateTime tNow = DateTime.Now;
            DateTime tLimit = DateTime.MinValue;

            switch (evaluateTimeStampMode)
            {
                case EvaluateTimeStampMode.PeriodInMinutes:
                    DateTime tStamp = GetTimeStamp();
                    // In the Period modes the window starts when the period ends: with a stamp of
                    // 08:00, timeLimit 2 hours and a 10-minute window, this is true until 10:10.
                    tLimit = tStamp.AddMinutes(timeLimit);
                    break;

                case EvaluateTimeStampMode.PeriodInHours:
                    tLimit = GetTimeStamp().AddHours(timeLimit);
                    break;

                case EvaluateTimeStampMode.Daily:
                case EvaluateTimeStampMode.DayOfWeek:
                    //Convert timeLimit into DateTime
                    int hour = (int)timeLimit;
                    // The fractional part is read as minutes written as decimal digits, so 14.5
                    // means 14:50 and not 14:30.
                    int minutes = (int)((timeLimit - (int)timeLimit) * 100);
                    // An invalid time of day makes this method return false, whereas
                    // TimeIsOutByHour falls back to midnight instead.
                    if (timeLimit < 0 || hour > 23 || minutes > 59)
                    {
                        return false;
                    }

                    tLimit = new DateTime(tNow.Year, tNow.Month, tNow.Day, hour, minutes, 0);
                    break;

                case EvaluateTimeStampMode.OnJobProcessorActivity:
                    return true;

                case EvaluateTimeStampMode.Disabled:
                    // Disabled and unknown modes never fall inside a window.
                    default:
                    return false;
            }

            tLimit = tLimit.AddMinutes(lenghtTimeWindow);
            return tNow <= tLimit;
        }


        /// <summary>
        /// True once today's time of day hourLimit has passed and the stamp is from an earlier day,
        /// which makes an action run at most once per day.
        /// </summary>
        private bool TimeIsOutByHour(double hourLimit)
        {
            DateTime tStamp = GetTimeStamp();
            DateTime tNow = DateTime.Now;

            int hour = (int)hourLimit;
            int minutes = (int)((hourLimit - (int)hourLimit) * 100);
            // A negative value, an hour above 23 or minutes above 59 fall back to 00:00.
            if (hourLimit < 0 || hour > 23 || minutes > 59)
            {
                hour = 0;
                minutes = 0;
            }

            DateTime tLimit = new DateTime(tNow.Year, tNow.Month, tNow.Day, hour, minutes, 0);
            // With a stamp from yesterday and a limit of 8.0, this is true from 08:00 today; once
            // a stamp is written today, Date plus one day is tomorrow and the result is false
            // until then.
            return (tNow >= tLimit && tLimit >= tStamp.Date.AddDays(1));
        }
    }
}
