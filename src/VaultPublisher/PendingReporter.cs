/*
 * Takes a finished publish job from the Vault job processor and reads its parameters. When the job
 * is flagged as a pending publication, it runs one SQL stored-procedure call per link row of each
 * published file, then queues a follow-up ExportPostProcess job that carries the id the database
 * returned. ReportJob drives the whole path: it logs the job, stores it in CompletedJob, parses
 * the parameters into properties and private collections, calls _reportToDb (which asks _getDbData
 * for link rows and _pubFileQuery for SQL text), and finally calls _createEcJob. The properties
 * are shared state between these steps, so the steps must run in that order on one instance. The
 * static helpers build the parameter list that the parsing step later requires.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using Autodesk.Connectivity.JobProcessor.Extensibility;
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Vault;
using Ixsato.EVVETIA.Common4VLT.Utilities;
using Microsoft.Data.SqlClient;
using Connection = Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection;

namespace Ixsato.EVVETIA.Common4VLT.VaultPublisher
{
    public class PendingReporter
    {
        #region Public Enums

        /// <summary>
        /// Names of the job parameters that ReadCompletedJobParams requires; each is matched
        /// against the job's parameter keys by its enum name, ignoring case, and a missing one
        /// stops the report.
        /// </summary>
        public enum JobParmNamesEC
        {
            DI_Cn, //0
            DI_EcEntity_id, //1
            DI_EcLink_id, //2
            DI_UseUnicode, //3
            VaultClientLinkTypes, //4
            PendingPublication //5
        }

        /// <summary>
        /// Parameter names for the published files; unlike JobParmNamesEC, these are optional and
        /// fall back to Tools default strings when absent.
        /// </summary>
        public enum JobParmNamesVP
        {
            PublishedFullFileNames, //0
            PublishedEntityIds //1
        }

        //Autodesk.Connectivity.WebServices.LinkType
        public enum LinkTypes_EcMirror
        {
            Other = 0, //Client_Friendly_Name, => "Other"
            FullClientComposePublishedFile = 4, //Client_Compose_File
            FullClientAcrContentsPublishedFile = 5, //Client_ACR_Contents
            FullClientHttpRequestPublishedFile = 6, //Client_HTTP_Request
            ThinClientMasterPublishedFile = 12, //Client_ThinClient_MasterFile
            /// <summary>
            /// Marked obsolete with the error flag set, so no code can name this member; an
            /// incoming value of 13 only reaches the default branch in _getDbData.
            /// </summary>
            [Obsolete("discontinued by adesk in 2022", true)] ThinClientRevPublishedFile = 13, //Client_ThinClient_RevisionFile ==> not existing anymore in 2022
            FfnNative = 20, //Client_FFN_Native - Upload
            FfnVisualization = 21, //Client_FFN_Visualization
            FfnThumbnail = 22, //Client_FFN_Thumbnail
            FfnPublished = 30, //PublishedFiles
            VaultFullName = 40 //Pending item from primary source vault (if no link exists)
        }

        #endregion Public Enums

        #region Private Fields

        /// <summary>
        /// Verbose logger bound to this assembly; LogJob and the error handler in ReportJob write
        /// through it.
        /// </summary>
        private readonly Logger _log = new(Assembly.GetExecutingAssembly(), TraceLevel.Verbose, true, null);
        private JobOutcome _jobOutcome = JobOutcome.Failure;
        private string _logMessage = string.Empty;

        /// <summary>
        /// Client link types parsed from VaultClientLinkTypes; _getDbData tries each one, in this
        /// order, for every file iteration.
        /// </summary>
        private List<int> _ecPublishedLinkTypes = [];
        /// <summary>
        /// Maps published file name to file iteration id; keys compare without case under the
        /// current culture, so two names differing only in case are one entry and must share the
        /// same id.
        /// </summary>
        private Dictionary<string, long> _publishedFiles = new(StringComparer.CurrentCultureIgnoreCase);

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Initializes an new instance of the <see cref="PendingReporter" /> class.
        /// </summary>
        /// <param name="vltCn">
        /// <para>Autodesk Vault Connection</para>
        /// </param>
        public PendingReporter(Connection vltCn)
        {
            // Only the connection is stored here; every other property is filled per job by
            // ReadCompletedJobParams, so the private steps depend on ReportJob having run it
            // first.
            VltCn = vltCn;
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Returns the queued ExportPostProcess job, or null when the job is not a pending
        /// publication or the database call yields an id below zero. Any failure, including a null
        /// job, is logged and rethrown with the method name and the step label reached.
        /// </summary>
        public Job ReportJob(IJob publishJob, JobOutcome jobOutcome = JobOutcome.Success, string logMessage = null)
        {
            // strBlock holds a label for the current step so a failure message shows how far the
            // method got; the same pattern repeats in every method below.
            string strBlock = Tools.Block;
            Job jobEC = null;
            try
            {
                strBlock = Tools.BlockID;
                if (publishJob == null) throw new Exception(Tools.BlockID1);
                strBlock = Tools.BlockID2;
                // Logging comes first so the raw parameters are recorded even when parsing them
                // fails.
                LogJob(publishJob);
                strBlock = Tools.BlockID3;
                // Must be set before ReadCompletedJobParams, which reads the parameters and job
                // type from this property.
                CompletedJob = publishJob;
                ReadCompletedJobParams();
                // Stored after parsing; _pubFileQuery reads both values when building the SQL for
                // each row.
                _logMessage = logMessage;
                _jobOutcome = jobOutcome;
                // PendingPublication is set from the job parameters inside
                // ReadCompletedJobParams, so it has to run before this check.
                if (PendingPublication)
                {
                    strBlock = Tools.BlockID4;
                    // _reportToDb returns true only when the last id it read from the database is
                    // zero or more; only then is the follow-up job queued.
                    if (_reportToDb())
                    {
                        strBlock = Tools.BlockID5;
                        jobEC = _createEcJob();
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Log(MethodBase.GetCurrentMethod(), ex, strBlock);
                // The new exception carries the original message text but not the original
                // exception object.
                throw new Exception($"{MethodBase.GetCurrentMethod().Name}: {strBlock}\n{ex.Message}");
            }

            return jobEC;
        }

        #endregion Public Methods

        #region Private Properties

        private Connection VltCn { get; set; }

        /// <summary>
        /// Read from the PendingPublication parameter and reset to false at the start of each
        /// parse.
        /// </summary>
        private bool PendingPublication { get; set; }

        /// <summary>
        /// Created from the decoded DI_Cn parameter; _reportToDb opens it before each command and
        /// closes it after.
        /// </summary>
        private SqlConnection DiSqlCn { get; set; }

        /// <summary>
        /// Passed to Conversions.ToSqlSyntax for every string value in the query; set to true when
        /// the parameter is blank.
        /// </summary>
        private bool DI_UseUnicode { get; set; }

        private long Ec_Entity_id { get; set; }

        private long Ec_Link_id { get; set; }

        /// <summary>
        /// Set from the scalar of each executed command, so the last file and link row processed
        /// decides its value; it goes into the follow-up job's description and parameter.
        /// </summary>
        private long EcJob_id { get; set; }

        private IJob CompletedJob { get; set; }

        /// <summary>
        /// Taken from the SQL connection after all commands have run, for the follow-up job's
        /// description.
        /// </summary>
        private string DiServer { get; set; }

        private string DiCatalog { get; set; }

        /// <summary>
        /// Link type derived from the job type by PublishedFileType; used for files whose iteration
        /// id is negative.
        /// </summary>
        private int PublishedLinkType { get; set; }

        #endregion Private Properties

        #region Private Methods

        /// <summary>
        /// Writes the job id, vault, type, description and every parameter to the log at Info
        /// level, with the DI_Cn value replaced by asterisks so the connection string is not
        /// written here.
        /// </summary>
        private void LogJob(IJob job)
        {
            StringBuilder sb = new($"Job: [{job.Id}] [{job.VaultName}]");
            sb.AppendLine($"Type: [{job.JobType}]\tDescription: {job.Description}");
            sb.AppendLine("Job parameters (0): ");
            foreach (KeyValuePair<string, string> kvp in job.Params)
                sb.AppendLine($"\tName: [{kvp.Key}]\tValue: {(kvp.Key.Equals(JobParmNamesEC.DI_Cn.ToString(), StringComparison.InvariantCultureIgnoreCase) ? "***" : kvp.Value)}");
            _log.Log(sb.ToString(), TraceLevel.Info);
        }

        /// <summary>
        /// For every published file, gets its link rows from _getDbData and runs one
        /// stored-procedure call per row. Example: two files, where the first yields two rows and
        /// the second falls back to one VaultFullName row, give three calls, and the id from the
        /// third decides the return value.
        /// </summary>
        private bool _reportToDb()
        {
            string strBlock = Tools.Block;
            string query = string.Empty;
            try
            {
                foreach (var itemPublishedFile in _publishedFiles)
                {
                    strBlock = Tools.BlockID4;
                    foreach (var ecLinkData in _getDbData(itemPublishedFile.Key,itemPublishedFile.Value))
                    {
                        strBlock = Tools.BlockID5;
                        query = _pubFileQuery(ecLinkData);
                        using (SqlCommand cmd = new SqlCommand(query, DiSqlCn))
                        {
                            // The connection is closed at the end of every iteration, so it is
                            // reopened here for each command.
                            if (DiSqlCn.State != ConnectionState.Open)
                            {
                                strBlock = Tools.BlockID3;
                                DiSqlCn.Open();
                            }
                            strBlock = Tools.BlockID6;
                            // Overwritten on each iteration rather than collected; earlier ids are
                            // not kept.
                            EcJob_id = cmd.ExecuteScalar().ToInt();
                            strBlock = Tools.BlockID7;
                            DiSqlCn.Close();
                        }
                    }
                }
                strBlock = Tools.BlockID9;
                // Read after the loop for the job description in _createEcJob; SqlConnection
                // exposes both from the connection string even while closed.
                DiServer = DiSqlCn.DataSource;
                DiCatalog = DiSqlCn.Database;
            }
            catch (SqlException sqlex)
            {
                // SQL errors get their own message, which includes the server's line number and
                // the full query text, so the failing statement is visible.
                throw new Exception(string.Format(Tools.ExceptionMessageTechnicalDetails, MethodBase.GetCurrentMethod().DeclaringType.FullName, strBlock, sqlex.LineNumber, sqlex.Message, query));
            }
            
            catch (Exception ex)
            {
                throw new Exception(AdminMaster.GetExceptionMessage(ex, strBlock, MethodBase.GetCurrentMethod()));
            }
            finally
            {
                try
                {
                    // Close errors are swallowed so they cannot replace the exception already
                    // being thrown.
                    DiSqlCn.Close();
                }
                catch
                {
                }
            }
            // EcJob_id is not reset before the loop. Because _publishedFiles has at least one
            // entry and _getDbData returns at least one row, the loop always sets it before this
            // comparison.
            return EcJob_id > -1;
        }

        /// <summary>
        /// Builds the link rows for one published file. With an iteration id of zero or more, it
        /// loads the file iteration, lets LinkMaster compute the link strings and keeps one row per
        /// configured link type that yields a non-blank name. With a negative id, it returns a
        /// single row using the job's link type and the file name.
        /// </summary>
        private List<EcLinkData> _getDbData(string publishedFileName, long fi_id)
        {
            List<EcLinkData> lst = [];
            string strBlock = Tools.Block;
            try
            {
                if (fi_id > -1)
                {
                    strBlock = Tools.BlockID;
                    // An id that Vault does not return as a file iteration stops the whole report,
                    // with a message naming the id and the file.
                    if (!VltCn.FileManager.GetFilesByIterationIds(new[] { fi_id }).TryGetValue(fi_id, out var fileIteration))
                        throw new Exception($"{Tools.BlockID1}{fi_id}{Tools.BlockID2}{publishedFileName}{Tools.BlockID3}");
                    var lm = new LinkMaster(VltCn, fileIteration);
                    strBlock = Tools.BlockID4;
                    foreach (int clientLinkType in _ecPublishedLinkTypes)
                    {
                        var ecLinkData = new EcLinkData()
                        {
                            EntId = Ec_Entity_id,
                            LinkType = clientLinkType
                        };
                        strBlock = Tools.BlockID5;
                        // Only the four client link types below fill ObjectName; any other
                        // configured value, such as the Ffn types or 0, leaves it null, and the
                        // blank check drops that row.
                        switch (clientLinkType)
                        {
                            case (int)LinkTypes_EcMirror.FullClientAcrContentsPublishedFile:
                                ecLinkData.ObjectName = lm.VeLinkAcrContents; //filename
                                break;
                            case (int)LinkTypes_EcMirror.FullClientComposePublishedFile:
                                ecLinkData.Vault = lm.VeLinkVault;
                                ecLinkData.ObjectType = lm.VeLinkObjectType;
                                ecLinkData.ObjectName = lm.VeLinkObjectID;
                                break;
                            case (int)LinkTypes_EcMirror.FullClientHttpRequestPublishedFile:
                                ecLinkData.ObjectName = lm.VeLinkAsHttp;
                                break;
                            case (int)LinkTypes_EcMirror.ThinClientMasterPublishedFile:
                                ecLinkData.ObjectName = lm.TcLinkMaster;
                                break;
                            default:
                                break;
                        }
                        if (!string.IsNullOrWhiteSpace(ecLinkData.ObjectName))
                            lst.Add(ecLinkData);
                    }
                    strBlock = Tools.BlockID6;
                    // When no configured type produced a usable name, for example
                    // VaultClientLinkTypes of 4|6 with both link strings blank, a single
                    // VaultFullName row with the published file name keeps the file reported.
                    if (lst.Count == 0)
                    {
                        lst.Add(new EcLinkData()
                        {
                            EntId = Ec_Entity_id,
                            LinkType = (int)LinkTypes_EcMirror.VaultFullName,
                            ObjectName = publishedFileName
                        });
                    }
                }
                else
                {
                    // A negative iteration id skips the Vault lookup entirely.
                    strBlock = Tools.BlockID7;
                    EcLinkData ecLinkData = new()
                    {
                        EntId = Ec_Entity_id,
                        LinkType = PublishedLinkType,
                        ObjectName = publishedFileName
                    };
                    lst.Add(ecLinkData);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(AdminMaster.GetExceptionMessage(ex, strBlock, MethodBase.GetCurrentMethod()));
            }
            return lst;
        }

        /// <summary>
        /// Parses the completed job into the properties and collections that the later steps use.
        /// Every JobParmNamesEC parameter must be present, the published-file parameters may be
        /// absent, and any bad value throws with the current step label.
        /// </summary>
        private void ReadCompletedJobParams()
        {
            string strBlock = Tools.Block;
            try
            {
                // Cleared first so that a true value from a previous job is not kept while this
                // job is parsed.
                PendingPublication = false;
                PublishedLinkType = PublishedFileType(CompletedJob);
                strBlock = Tools.BlockID;
                var parms = new Dictionary<JobParmNamesEC, string>();
                foreach (JobParmNamesEC name in Enum.GetValues(typeof(JobParmNamesEC)))
                {
                    string prmValue = null;
                    // A linear scan with a case-insensitive comparison; if the job holds keys
                    // differing only in case, the first one in enumeration order wins.
                    foreach (KeyValuePair<string, string> param in CompletedJob.Params)
                        if (param.Key.Equals(name.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            prmValue = param.Value;
                            break;
                        }

                    // Only presence is required here, so an empty value passes; blanks in DI_Cn
                    // and DI_UseUnicode are handled below.
                    if (prmValue == null)
                        throw new Exception(string.Format(Tools.BlockMissingJobParmsEC, name));

                    parms.Add(name, prmValue);
                }

                strBlock = Tools.BlockID2;
                var vpParms = new Dictionary<JobParmNamesVP, string>();
                foreach (JobParmNamesVP name in Enum.GetValues(typeof(JobParmNamesVP)))
                {
                    string prmValue = null;
                    foreach (KeyValuePair<string, string> param in CompletedJob.Params)
                        if (param.Key.Equals(name.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            prmValue = param.Value;
                            break;
                        }

                    // Missing published-file parameters get Tools default text instead of
                    // throwing, which leaves the decision to the count check below.
                    if (prmValue == null)
                        prmValue = name == JobParmNamesVP.PublishedEntityIds ? Tools.BlockMissingJobParmsEntityIds : Tools.BlockMissingJobParms;

                    vpParms.Add(name, prmValue);
                }

                PendingPublication = parms[JobParmNamesEC.PendingPublication].ToBool();

                strBlock = Tools.BlockID3;
                // GetAdditionalJobParams stores this value with StringEncode, so it is decoded
                // before use.
                string diCnString = parms[JobParmNamesEC.DI_Cn].StringDecode();
                if (string.IsNullOrWhiteSpace(diCnString))
                    throw new Exception(string.Format(Tools.BlockEmptyJobParmsEC, JobParmNamesEC.DI_Cn));
                DiSqlCn = new SqlConnection(diCnString);

                strBlock = Tools.BlockID4;
                // A blank value is treated as true; otherwise the text is converted with ToBool.
                if (string.IsNullOrWhiteSpace(parms[JobParmNamesEC.DI_UseUnicode]))
                    DI_UseUnicode = true;
                else
                    DI_UseUnicode = parms[JobParmNamesEC.DI_UseUnicode].ToBool();

                strBlock = Tools.BlockID5;
                Ec_Link_id = parms[JobParmNamesEC.DI_EcLink_id].ToLong();

                strBlock = Tools.BlockID6;
                Ec_Entity_id = parms[JobParmNamesEC.DI_EcEntity_id].ToLong();

                strBlock = Tools.BlockID7;
                // Cleared so that calling ReportJob again on the same instance does not keep link
                // types or published files from an earlier job.
                _ecPublishedLinkTypes.Clear();
                _publishedFiles.Clear();
                // The list is pipe-separated, as GetAdditionalJobParams writes it; empty pieces
                // are skipped, so 4||6 gives [4, 6], while any non-integer piece throws.
                foreach (string clientLinkType in parms[JobParmNamesEC.VaultClientLinkTypes].Split(['|'], StringSplitOptions.RemoveEmptyEntries))
                    if (int.TryParse(clientLinkType, out var clientLinkTypeint))
                    {
                        _ecPublishedLinkTypes.Add(clientLinkTypeint);
                    }
                    else
                    {
                        throw new Exception(string.Format(Tools.BlockInvalidParameter, JobParmNamesEC.VaultClientLinkTypes, clientLinkType, Tools.BlockWrongEcLinkType));
                    }

                strBlock = Tools.BlockID8;
                // Both lists are pipe-separated and paired by position: the i-th name goes with
                // the i-th iteration id.
                string[] fullFileNames = vpParms[JobParmNamesVP.PublishedFullFileNames].Split(['|'], StringSplitOptions.RemoveEmptyEntries);
                string[] entityIds = vpParms[JobParmNamesVP.PublishedEntityIds].Split(['|'], StringSplitOptions.RemoveEmptyEntries);

                // Rejects an empty name list and any count mismatch, for example three names with
                // two ids.
                if (fullFileNames.Length < 1 || fullFileNames.Length != entityIds.Length)
                    throw new Exception(string.Format("{0} and {1} do not exist or do not match. Not completely processed in Pubs",
                        JobParmNamesVP.PublishedFullFileNames, JobParmNamesVP.PublishedEntityIds));

                for (int i = 0; i < fullFileNames.Length; i++)
                {
                    string absFileName = fullFileNames[i];
                    long fi_id = entityIds[i].ToLong();
                    // A repeated name is accepted only with the same id: a.pdf|A.pdf with ids 7|7
                    // gives one entry, while ids 7|8 throws.
                    if (_publishedFiles.ContainsKey(absFileName))
                    {
                        if (_publishedFiles[absFileName] != fi_id)
                            throw new Exception(
                                $"{JobParmNamesVP.PublishedFullFileNames} / {fullFileNames[i]} already exists with different id.");
                    }
                    else
                        _publishedFiles.Add(absFileName, fi_id);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(AdminMaster.GetExceptionMessage(ex, strBlock, MethodBase.GetCurrentMethod()));
            }
        }
        /// <summary>
        /// Maps the trimmed job type text to a client link type. The copy-native, visualization and
        /// thumbnail types get FfnNative, FfnVisualization and FfnThumbnail, the other listed
        /// publish types give FfnPublished (30), and any unlisted type gives 0. string.Equals is
        /// used without a comparer, so case must match exactly.
        /// </summary>
        private int PublishedFileType(IJob job)
        {
            int clientLinkType = 0;
            string jobType = job.JobType.Trim();
            //Autodesk.Connectivity.WebServices.LinkType
            if (jobType.Equals(JobMaster.GetJobTypeStringByJobTypeEnum(JobMaster.JobTypes.Publish))) clientLinkType = (int)LinkTypes_EcMirror.FfnPublished;
            else if (jobType.Equals(JobMaster.GetJobTypeStringByJobTypeEnum(JobMaster.JobTypes.PublishAutoCadPDF))) clientLinkType = (int)LinkTypes_EcMirror.FfnPublished;
            else if (jobType.Equals(JobMaster.GetJobTypeStringByJobTypeEnum(JobMaster.JobTypes.PublishAutoCadDWG))) clientLinkType = (int)LinkTypes_EcMirror.FfnPublished;
            else if (jobType.Equals(JobMaster.GetJobTypeStringByJobTypeEnum(JobMaster.JobTypes.PublishInventorDXF))) clientLinkType = (int)LinkTypes_EcMirror.FfnPublished;
            else if (jobType.Equals(JobMaster.GetJobTypeStringByJobTypeEnum(JobMaster.JobTypes.PublishInventorDWG))) clientLinkType = (int)LinkTypes_EcMirror.FfnPublished;
            else if (jobType.Equals(JobMaster.GetJobTypeStringByJobTypeEnum(JobMaster.JobTypes.PublishInventorPDF))) clientLinkType = (int)LinkTypes_EcMirror.FfnPublished;
            else if (jobType.Equals(JobMaster.GetJobTypeStringByJobTypeEnum(JobMaster.JobTypes.PublishInventorSTEP))) clientLinkType = (int)LinkTypes_EcMirror.FfnPublished;
            else if (jobType.Equals(JobMaster.GetJobTypeStringByJobTypeEnum(JobMaster.JobTypes.PublishInventorSAT))) clientLinkType = (int)LinkTypes_EcMirror.FfnPublished;
            else if (jobType.Equals(JobMaster.GetJobTypeStringByJobTypeEnum(JobMaster.JobTypes.PublishInventorStl))) clientLinkType = (int)LinkTypes_EcMirror.FfnPublished;
            else if (jobType.Equals(JobMaster.GetJobTypeStringByJobTypeEnum(JobMaster.JobTypes.PublishInventorJt))) clientLinkType = (int)LinkTypes_EcMirror.FfnPublished;
            else if (jobType.Equals(JobMaster.GetJobTypeStringByJobTypeEnum(JobMaster.JobTypes.PublishInventorGEO))) clientLinkType = (int)LinkTypes_EcMirror.FfnPublished;
            else if (jobType.Equals(JobMaster.GetJobTypeStringByJobTypeEnum(JobMaster.JobTypes.PublishInventor3dPdf))) clientLinkType = (int)LinkTypes_EcMirror.FfnPublished;
            else if (jobType.Equals(JobMaster.GetJobTypeStringByJobTypeEnum(JobMaster.JobTypes.PublishInventorRaster))) clientLinkType = (int)LinkTypes_EcMirror.FfnPublished;
            else if (jobType.Equals(JobMaster.GetJobTypeStringByJobTypeEnum(JobMaster.JobTypes.PublishOfficePDF))) clientLinkType = (int)LinkTypes_EcMirror.FfnPublished;
            else if (jobType.Equals(JobMaster.GetJobTypeStringByJobTypeEnum(JobMaster.JobTypes.PublishCopyNativeFiles))) clientLinkType = (int)LinkTypes_EcMirror.FfnNative;
            else if (jobType.Equals(JobMaster.GetJobTypeStringByJobTypeEnum(JobMaster.JobTypes.PublishVisualization))) clientLinkType = (int)LinkTypes_EcMirror.FfnVisualization;
            else if (jobType.Equals(JobMaster.GetJobTypeStringByJobTypeEnum(JobMaster.JobTypes.PublishThumbnail))) clientLinkType = (int)LinkTypes_EcMirror.FfnThumbnail;
            else if (jobType.Equals(JobMaster.GetJobTypeStringByJobTypeEnum(JobMaster.JobTypes.PublishEPLAN))) clientLinkType = (int)LinkTypes_EcMirror.FfnPublished;
            return clientLinkType;
        }

        /// <summary>
        /// Queues the follow-up ExportPostProcess job in Vault with one parameter holding EcJob_id
        /// and a description built from the job type, server, catalog and id. Its priority is the
        /// completed job's priority minus one, so 10 becomes 9.
        /// </summary>
        private Job _createEcJob()
        {
            string strBlock = Tools.Block;
            Job jobEC = null;
            try
            {
                strBlock = Tools.BlockID;
                string jobDescription = String.Format(Tools.JobDescriptionECexport, JobMaster.GetJobTypeStringByJobTypeEnum(JobMaster.JobTypes.ExportPostProcess), DiServer, DiCatalog, EcJob_id);

                strBlock = Tools.BlockID2;
                JobParams jobParams = new(Tools.JobParamNameEcJobId, EcJob_id.ToString());

                strBlock = Tools.BlockID3;
                jobEC = new(JobMaster.GetJobTypeStringByJobTypeEnum(JobMaster.JobTypes.ExportPostProcess), jobParams, jobDescription, CompletedJob.Priority - 1);

                strBlock = Tools.BlockID4;
                JobMaster.CreateJob(VltCn.WebServiceManager.JobService, jobEC);
            }

            catch (Exception ex)
            {
                throw new Exception(AdminMaster.GetExceptionMessage(ex, strBlock, MethodBase.GetCurrentMethod()));
            }
            finally
            {
                try
                {
                    // _reportToDb has already closed the connection; closing an already closed
                    // SqlConnection does nothing, and any error here is ignored.
                    DiSqlCn.Close();
                }
                catch
                {
                }
            }

            return jobEC;
        }

        /// <summary>
        /// Uses the enum member name as the parameter name, which is the text
        /// ReadCompletedJobParams matches on.
        /// </summary>
        public static JobParam CreateJobParam(JobParmNamesEC name, string prmValue)
        {
            return new JobParam { Name = name.ToString(), Val = prmValue };
        }

        /// <summary>
        /// Builds the parameters a publish job needs so that ReportJob acts on it later.
        /// PendingPublication is set to true, the connection string is encoded with StringEncode to
        /// pair with StringDecode on read, and the link types are joined with '|' to pair with the
        /// split. The published-file parameters are not part of this list.
        /// </summary>
        public static List<JobParam> GetAdditionalJobParams(string diCnString, bool useUnicode,
            IEnumerable<int> ecPublishedLinkTypes, long ecLink_id, long ecEntity_id)
        {
            var parameters = new List<JobParam>
                {
                    CreateJobParam(JobParmNamesEC.PendingPublication, bool.TrueString),
                CreateJobParam(JobParmNamesEC.DI_Cn, diCnString.StringEncode()),
                CreateJobParam(JobParmNamesEC.DI_UseUnicode, useUnicode.ToString()),
                CreateJobParam(JobParmNamesEC.DI_EcLink_id, ecLink_id.ToString()),
                CreateJobParam(JobParmNamesEC.VaultClientLinkTypes, string.Join("|", ecPublishedLinkTypes)),
                CreateJobParam(JobParmNamesEC.DI_EcEntity_id, ecEntity_id.ToString())
            };
            return parameters;
        }

        /// <summary>
        /// Builds the T-SQL batch for one link row. Values are written into the text through
        /// Conversions.ToSqlSyntax with the Unicode flag, not passed as SqlCommand parameters.
        /// After the EXEC, the batch creates the #Results temporary table when none exists for the
        /// session.
        /// </summary>
        internal string _pubFileQuery(EcLinkData publishedFileData)
        {
            StringBuilder sb = new();
            sb.AppendLine($"EXEC dbo.pEcStandardQuery");
            // 1 for a successful publish, 0 for any other outcome.
            sb.AppendLine($"  @Command          = {(_jobOutcome == JobOutcome.Success ? 1 : 0)}");
            // The value sent as @DI_Cn is _logMessage, the text passed to ReportJob.
            sb.AppendLine($"  ,@DI_Cn           = {Conversions.ToSqlSyntax(_logMessage, DI_UseUnicode)}");
            sb.AppendLine($"  ,@DI_EcLink_id    = {Ec_Link_id}");
            sb.AppendLine($"  ,@DI_EcEntity_id  = {Ec_Entity_id}");
            // This method always sends the Vault link type as -1.
            sb.AppendLine($"  ,@DI_VeLinkType   = {-1}");
            sb.AppendLine($"  ,@VaultClientLinkType = {publishedFileData.LinkType}");
            // Only a compose row carries an object type; its ObjectName holds the object id.
            sb.AppendLine($"  ,@VaultObjectType = {Conversions.ToSqlSyntax(publishedFileData.ObjectType, DI_UseUnicode)}");
            sb.AppendLine($"  ,@VaultObjectID   = {Conversions.ToSqlSyntax(publishedFileData.ObjectType == null ? null : publishedFileData.ObjectName, DI_UseUnicode)}");
            sb.AppendLine($"  ,@VaultFileName   = {Conversions.ToSqlSyntax(publishedFileData.ObjectName, DI_UseUnicode)}");
            sb.AppendLine(); //adding blank line
            // OBJECT_ID on tempdb checks whether #Results already exists in this session, so
            // running the batch again on the same session does not fail on CREATE TABLE.
            sb.AppendLine($"IF OBJECT_ID('tempDb..#Results') IS NULL");
            sb.AppendLine($"BEGIN");
            sb.AppendLine($"  CREATE TABLE #Results");
            sb.AppendLine($"  (");
            sb.AppendLine($"    Command           INT");
            sb.AppendLine($"    ,DI_Cn            NVARCHAR(Max)");
            sb.AppendLine($"    ,DI_EcLink_id     INT");
            sb.AppendLine($"    ,DI_EcEntity_id   INT");
            sb.AppendLine($"    ,DI_VeLinkType    INT");
            sb.AppendLine($"    ,VaultClientLinkType  INT");
            sb.AppendLine($"    ,VaultObjectType  NVARCHAR(50)");
            sb.AppendLine($"    ,VaultObjectID    NVARCHAR(MAX)");
            sb.AppendLine($"    ,VaultFileName    NVARCHAR(Max)");
            sb.AppendLine($"    ,IntRes           BIGINT");
            sb.AppendLine($"    ,StringRes        NVARCHAR(Max)");
            sb.AppendLine($"  )");
            sb.AppendLine($"END");
            return sb.ToString();
        }

        #endregion Private Methods
    }
}
