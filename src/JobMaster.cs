using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Autodesk.Connectivity.WebServices;
using Autodesk.Connectivity.WebServicesTools;
using Ixsato.EVVETIA.Common4VLT.Utilities;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.Connectivity.JobProcessor.Extensibility;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Ixsato.EVVETIA.Common4VLT;
using Autodesk.DataManagement.Client.Framework.Library;
using System.Xml;
using System.IO;

namespace Ixsato.EVVETIA.Common4VLT
{
    public class JobMaster
	{
		private const string JobTypePrefix = "Ixsato.";

		/// <summary>
		/// Throws with the message only when CreateJob returns false; a duplicate job (code 7000)
		/// passes silently.
		/// </summary>
		public static void CreateJob(JobService jobSvc, IJob job)
		{
			string errorMessage = string.Empty;
			if (!CreateJob(jobSvc, job.JobType, new JobParams(job.Params).ToArray(), job.Priority, job.Description, out errorMessage))
				throw new System.Exception(errorMessage);
		}

		public enum JobTypes
		{
			[Description("Ixsato.VaultPublisher.Publish")]
			Publish = 0,
			[Description("Ixsato.VaultPublisher.AutoCAD.Pdf")]
			PublishAutoCadPDF = 1,
			[Description("Ixsato.VaultPublisher.AutoCAD.Dwg")]
			PublishAutoCadDWG = 2,
			[Description("Ixsato.VaultPublisher.AutoCAD.Raster")]
			PublishAutoCadRaster = 3,
			[Description("Ixsato.VaultPublisher.Office.Pdf")]
			PublishOfficePDF = 4,
			[Description("Ixsato.VaultPublisher.Inventor.Pdf")]
			PublishInventorPDF = 5,
			[Description("Ixsato.VaultPublisher.Inventor.Step")]
			PublishInventorSTEP = 6,
			[Description("Ixsato.VaultPublisher.Inventor.Sat")]
			PublishInventorSAT = 7,
			[Description("Ixsato.VaultPublisher.Inventor.Dxf")]
			PublishInventorDXF = 8,
			[Description("Ixsato.VaultPublisher.Inventor.DrawingToAutoCadDwg")]
			PublishInventorDWG = 9,
			[Description("Ixsato.VaultPublisher.Inventor.Raster")]
			PublishInventorRaster = 10,
			[Description("Ixsato.VaultPublisher.Inventor.Stl")]
			PublishInventorStl = 11,
			[Description("Ixsato.VaultPublisher.Inventor.Jt")]
			PublishInventorJt = 12,
			[Description("Ixsato.VaultPublisher.Inventor.Geo")]
			PublishInventorGEO = 13,
			[Description("Ixsato.VaultPublisher.Inventor.3dPdf")]
			PublishInventor3dPdf = 14,
			[Description("Ixsato.VaultPublisher.CopyNativeFiles")]
			PublishCopyNativeFiles = 15,
			[Description("Ixsato.VaultPublisher.UpdateVisualization")]
			PublishUpdateVisualization = 16,
			[Description("Ixsato.VaultPublisher.PublishVisualization")]
			PublishVisualization = 17,
			[Description("Ixsato.VaultPublisher.PublishThumbnail")]
			PublishThumbnail = 18,
			[Description("Ixsato.VaultPublisher.Eplan")]
			PublishEPLAN = 19,
			[Description("Ixsato.Inventor.Bom")]
			PublishInventorBom = 20,
			[Description("Ixsato.Export")]
			Export = 21,
			[Description("Ixsato.Export.EntityOnly")]
			ExportEntityOnly = 22,
			[Description("Ixsato.Export.AssocOnly")]
			ExportAssocOnly = 23,
			[Description("Ixsato.Flc")]
			Flc = 24,
			[Description("Ixsato.Flc.EntityOnly")]
			FlcEntityOnly = 25,
			[Description("Ixsato.Flc.AssocOnly")]
			FlcAssocOnly = 26,
			[Description("Ixsato.Import")]
			Import = 27,
			[Description("Ixsato.Import.Initiate")]
			ImportInitiate = 28,
			[Description("Ixsato.Export.PostProcess")]
			ExportPostProcess = 29,
			[Description("Ixsato.Error")]
			Error = 30,
			[Description("Ixsato.AdminRequest")]
			AdminRequest = 31,
			[Description("Ixsato.SendMail")]
			SendMail = 32,
			Other = 33,
		}
		
		/// <summary>
		/// Create a new job.
		/// </summary>
		/// <param name="jobSvc"></param>
		/// <param name="jobType"></param>
		/// <param name="jobParams"></param>
		/// <param name="priority"></param>
		/// <param name="jobDescr"></param>
		/// <param name="msg"></param>
		/// <returns></returns>
		public static bool CreateJob(JobService jobSvc, string jobType, JobParam[] jobParams, int priority, string jobDescr, out string msg)
		{
			msg = string.Empty;
			bool retVal = false;

			try
			{
				// Priorities below 1 are raised to 1 before the job is queued.
				if (priority < 1)
					priority = 1;

				jobSvc.AddJob(jobType, jobDescr, jobParams, priority);

				retVal = true;
			}
			catch (Exception ex)
			{
				string errorCode = ExceptionParser.GetErrorCode(ex);

				// Error code 7000 means the same job is already queued; this counts as success
				// (true) but msg is still filled, so callers must check msg even when true is
				// returned.
				if (errorCode == "7000")
				{
					retVal = true;
					msg = $"{jobType}{Environment.NewLine}{jobDescr}{Environment.NewLine}{Ixsato.EVVETIA.Common4VLT.Properties.Resources.TheJobIsAlreadyInTheQueue}{Environment.NewLine}{Ixsato.EVVETIA.Common4VLT.Properties.Resources.CheckTheProcessingStatus}";
				}
				else if (errorCode == "7010")
				{
					msg = Ixsato.EVVETIA.Common4VLT.Properties.Resources.JobQueueDisabled;
				}
				else
				{
					msg = AdminMaster.GetExceptionMessage(ex, "CreateJob " + jobDescr, MethodBase.GetCurrentMethod());
				}
			}

			return retVal;
		}

		/// <summary>
		/// Create a new job for sending a mail.
		/// </summary>
		/// <param name="jobSvc"></param>
		/// <param name="priority"></param>
		/// <param name="jobDescr"></param>
		/// <param name="sendToUserId"></param>
		/// <param name="textSubject"></param>
		/// <param name="textBody"></param>
		/// <param name="msg"></param>
		/// <returns></returns>
		public static bool CreateJobSendMail(JobService jobSvc, int priority, string jobDescr, long sendToUserId, string textSubject, string textBody, out string msg)
		{
			msg = string.Empty;
			// SendMail uses its Description "Ixsato.SendMail"; the user id is sent as decimal
			// text.
			string jobType = GetJobTypeStringByJobTypeEnum(JobMaster.JobTypes.SendMail);
			JobParams jobParams = new JobParams();
			jobParams.Add("SendToUserId", sendToUserId.ToString());
			jobParams.Add("TextSubject", textSubject);
			jobParams.Add("TextBody", textBody);
			return CreateJob(jobSvc, jobType, jobParams.ToArray(), priority, jobDescr, out msg);
		}

		/// <summary>
		/// Checks, if the job was created by an already deleted scheduled job.
		/// If so, the job will not be executed again.
		/// </summary>
		/// <param name="vltCn"></param>
		/// <param name="job"></param>
		/// <returns></returns>
		public static bool IsCreatedByNotExistingSchedJob(Connection vltCn, IJob job)
		{
			bool retVal = false;

			// Only Import jobs carrying params are checked; every other job returns false and is
			// run.
			if (!IsJobType(job, JobMaster.JobTypes.Import) || job.Params == null || !job.Params.Any())
				return retVal;

			var jobParams = new Dictionary<string, string>(job.Params, StringComparer.InvariantCultureIgnoreCase);
			string schedJobId = "SchedJobId";
			long lngSchedJobId = -1;

			// A missing or non-numeric SchedJobId also returns false, so such an Import job is
			// always run.
			if (jobParams.ContainsKey(schedJobId) && long.TryParse(jobParams[schedJobId], out lngSchedJobId))
			{
				// check, if the SchedJob still exists.
				// If not, the job will not be executed
				var lstSchedJob = vltCn.WebServiceManager.JobService.GetScheduledJobs();
				// A null list from the server counts as "scheduled job not found", so the job is
				// skipped.
				if (lstSchedJob == null || !lstSchedJob.Any(e => e.Id == lngSchedJobId))
				{
					retVal = true;
				}
			}

			return retVal;
		}

		/// <summary>
		/// Checks, if the job was created by an already deleted scheduled job.
		/// If so, the job will not be executed again.
		/// </summary>
		/// <param name="vltCn"></param>
		/// <param name="job"></param>
		/// <returns></returns>
		public static bool IsCreatedByNotExistingSchedJob(Connection vltCn, Job job)
		{
			// Job is passed as IJob; this assumes the Job type implements that interface.
			return IsCreatedByNotExistingSchedJob(vltCn, job as IJob);
		}

		/// <summary>
		/// Gets the iEntclass and -id by the job's params or throws an exception!
		/// </summary>
		/// <param name="jobParams"></param>
		/// <param name="ent_id"></param>
		/// <returns></returns>
		public static Enums.ClassIds GetEntClassByJobParms(IDictionary<string, string> jobParams, out long ent_id)
		{
			Enums.ClassIds retVal = Enums.ClassIds.N_A;
			ent_id = -1;

			if (jobParams == null || jobParams.Count == 0)
				return retVal;

			if (jobParams.ContainsKey("ITEMID"))
			{
				retVal = Enums.ClassIds.ITEM;
				if (!long.TryParse(jobParams["ITEMID"], out ent_id))
					throw new System.Exception("ITEMID " + Ixsato.EVVETIA.Common4VLT.Properties.Resources.JobParameterIsInvalidOrMissing);
			}
			else if (jobParams.ContainsKey("CHANGEORDERID"))
			{
				retVal = Enums.ClassIds.CO;
				if (!long.TryParse(jobParams["CHANGEORDERID"], out ent_id))
					throw new System.Exception("CHANGEORDERID " + Ixsato.EVVETIA.Common4VLT.Properties.Resources.JobParameterIsInvalidOrMissing);
			}
			else if (jobParams.ContainsKey("ENTITYID") && long.TryParse(jobParams["ENTITYID"], out ent_id))
			{
				if (!jobParams.ContainsKey("ENTITYCLASSID"))
					throw new System.Exception("ENTITYCLASSID " + Ixsato.EVVETIA.Common4VLT.Properties.Resources.JobParameterIsInvalidOrMissing);

				retVal = Enums.ParseClassId(jobParams["ENTITYCLASSID"]);
			}
			else
			{
				throw new System.Exception("EntityIds " + Ixsato.EVVETIA.Common4VLT.Properties.Resources.JobParameterIsInvalidOrMissing);
			}
			return retVal;
		}

		public static IEntity GetEntityByJob(Connection vltCn, IJob job)
		{
			long id = -1;
			// An N_A result from empty params reaches the default case and throws NotHandled_.
			Enums.ClassIds entClass = GetEntClassByJobParms(job.Params, out id);

			IEntity ent = null;
			// Each lookup asks for one id and takes the first element; an empty answer throws with
			// the id in the message.
			switch (entClass)
			{
				case Enums.ClassIds.CO:
					var arrChgO = vltCn.WebServiceManager.ChangeOrderService.GetChangeOrdersByIds(new long[] { id });
					if (arrChgO == null || arrChgO.Length < 1)
						throw new System.Exception(Ixsato.EVVETIA.Common4VLT.Properties.Resources.ChangeOrderIdCouldNotBeFound + ": " + id.ToString());
					ent = new Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.ChangeOrder(vltCn, arrChgO[0]);
					break;
				case Enums.ClassIds.CUSTENT:
					var arrCe = vltCn.WebServiceManager.CustomEntityService.GetCustomEntitiesByIds(new long[] { id });
					if (arrCe == null || arrCe.Length < 1)
						throw new System.Exception(Ixsato.EVVETIA.Common4VLT.Properties.Resources.CustomEntityIdCouldNotBeFound + ": " + id.ToString());
					ent = new CustomObject(vltCn, arrCe[0]);
					break;
				case Enums.ClassIds.ITEM:
					var arrItems = vltCn.WebServiceManager.ItemService.GetItemsByIds(new long[] { id });
					if (arrItems == null || arrItems.Length < 1)
						throw new System.Exception(Ixsato.EVVETIA.Common4VLT.Properties.Resources.ItemIdCouldNotBeFound + ": " + id.ToString());
					ent = new ItemRevision(vltCn, arrItems[0]);
					break;
				case Enums.ClassIds.FILE:
					var arrFiles = vltCn.WebServiceManager.DocumentService.GetFilesByIds(new long[] { id });
					if (arrFiles == null || arrFiles.Length < 1)
						throw new System.Exception(Ixsato.EVVETIA.Common4VLT.Properties.Resources.FileIdCouldNotBeFound + ": " + id.ToString());
					ent = new FileIteration(vltCn, arrFiles[0]);
					break;
				case Enums.ClassIds.FLDR:
					var arrFolders = vltCn.WebServiceManager.DocumentService.GetFoldersByIds(new long[] { id });
					if (arrFolders == null || arrFolders.Length < 1)
						throw new System.Exception(Ixsato.EVVETIA.Common4VLT.Properties.Resources.FolderIdCouldNotBeFound + ": " + id.ToString());
					ent = new Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.Folder(vltCn, arrFolders[0]);
					break;
				default:
					throw new System.Exception(Ixsato.EVVETIA.Common4VLT.Properties.Resources.NotHandled_ + ": " + entClass.ToString());
			}

			return ent;
		}

		/// <summary>
		/// Get all registered job types. Not all job types are defined or enum.JobTypes, but they can implemented and registered in the Job Processor!
		/// </summary>
		/// <param name="jobHandlerAssembly"></param>
		/// <returns></returns>
		public static IDictionary<string, string> GetAllRegisteredJobTypes(Assembly jobHandlerAssembly)
		{
			var retVal = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
			string configFile = string.Empty;
			string callingMethod = "";

			try
			{
				// The handler config sits beside the assembly, e.g. C:\jp\Handlers.dll becomes
				// C:\jp\Handlers.config. Replace affects every ".dll" in the path, not only the
				// extension.
				configFile = jobHandlerAssembly.Location.Replace(".dll", ".config");
				var doc = new XmlDocument();
				doc.Load(configFile);

				string xPath = "/configuration";
				var nodeList = doc.SelectNodes(xPath);

				if (nodeList == null || nodeList.Count == 0)
					throw new Exception(string.Format("{0} not found in {1}", xPath, configFile));

				foreach (XmlNode node in nodeList)
				{
					callingMethod = "configuration";
					// A configuration node without a "type" attribute throws a
					// NullReferenceException, which is wrapped below.
					if (node.Attributes["type"].Value.Contains("Autodesk.Connectivity.JobProcessor.Extensibility.Config"))
					{
						foreach (XmlNode handler in node.ChildNodes)
						{
							if (handler.Name.Equals("Handler", StringComparison.CurrentCultureIgnoreCase))
							{
								string jobType = handler.Attributes["JobType"].Value;
								string assemblyQualifiedName = handler.Attributes["AssemblyQualifiedName"].Value;

								// Only types starting with "Ixsato." are listed; the prefix
								// check is case sensitive while the dictionary key is not. The
								// first handler of a type wins and later duplicates are ignored.
								if (!string.IsNullOrWhiteSpace(jobType) && !string.IsNullOrWhiteSpace(assemblyQualifiedName) && !retVal.ContainsKey(jobType) && jobType.StartsWith(JobTypePrefix))
									retVal.Add(jobType, assemblyQualifiedName);
							}
						}
						// Only the first matching configuration node is read.
						break;
					}
				}
			}
			catch (Exception ex)
			{
				throw new Exception($"{Ixsato.EVVETIA.Common4VLT.Properties.Resources.ErrorCollectingAllRegisteredJobTypesBy}: {callingMethod} - {ex} - {Ixsato.EVVETIA.Common4VLT.Properties.Resources.SeeConfiguration}: {configFile}");
			}

			return retVal;
		}

		/// <summary>
		/// Contains the function's job type string the given job type string?
		/// Not case sensitive!
		/// </summary>
		/// <param name="job"></param>
		/// <param name="jobType"></param>
		/// <returns></returns>
		public static bool IsJobType(IJob job, JobMaster.JobTypes jobType)
		{
			return job != null && !string.IsNullOrWhiteSpace(job.JobType) && job.JobType.Equals(GetJobTypeStringByJobTypeEnum(jobType), StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// Contains the function's job type string the given job type string?
		/// Not case sensitive!
		/// </summary>
		/// <param name="schedJob"></param>
		/// <param name="jobType"></param>
		/// <returns></returns>
		public static bool IsJobType(SchedJob schedJob, JobMaster.JobTypes jobType)
		{
			return schedJob != null && !string.IsNullOrWhiteSpace(schedJob.Typ) && schedJob.Typ.Equals(GetJobTypeStringByJobTypeEnum(jobType), StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// Returns the constant string of the function's JobType from this assembly.
		/// </summary>
		/// <param name="jobType"></param>
		/// <returns></returns>
		public static string GetJobTypeStringByJobTypeEnum(JobMaster.JobTypes jobType)
		{
			// Members without a Description, such as Other, map to their enum name, so Other gives
			// "Other" and not a "Ixsato." type.
			DescriptionAttribute[] attributes = (DescriptionAttribute[])jobType.GetType().GetField(jobType.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);

			// The enum member has a description set
			if (attributes != null && attributes.Length > 0)
				return attributes[0].Description;

			return jobType.ToString();
		}

		/// <summary>
		/// Gets the period of the job processor in minutes from its AppSettings. Default is 10.
		/// </summary>
		/// <param name="vltCn"></param>
		/// <returns></returns>
		public static double GetJobProcessorPeriodInMinutes(Connection vltCn)
		{
			double retVal = 10;
			var appSettings = GetJobProcessorAppSettings(vltCn);

			if (appSettings.ContainsKey("PeriodInMinutes"))
			{
				retVal = appSettings["PeriodInMinutes"].ToDouble();
			}

			return retVal;
		}

		/// <summary>
		/// Gets all AppSettings from the JobProcessor's config file
		/// </summary>
		/// <param name="vltCn"></param>
		/// <returns></returns>
		public static Dictionary<string, string> GetJobProcessorAppSettings(Connection vltCn)
		{
			var retVal = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
			// The path does not depend on vltCn; a missing file throws instead of returning an
			// empty dictionary.
			string ffnConfig = GetJobProcessorConfigFfnByVaultProduct();

			if (System.IO.File.Exists(ffnConfig))
			{
				var doc = new XmlDocument();
				doc.Load(ffnConfig);

				string xPath = "/configuration/appSettings";
				var nodeList = doc.SelectNodes(xPath);

				if (nodeList == null || nodeList.Count == 0)
					throw new Exception(string.Format("No node found in xPath '{0}' in File '{1}'", xPath, ffnConfig));

				foreach (XmlNode parentNode in nodeList)
				{
					foreach (XmlNode node in parentNode.ChildNodes)
					{
						// The element name is compared ignoring case. A duplicate key, compared
						// ignoring case, makes Add throw.
						if (node.Name.Equals("Add", StringComparison.InvariantCultureIgnoreCase) && node.Attributes != null && node.Attributes["key"] != null && node.Attributes["value"] != null)
						{
							retVal.Add(node.Attributes["key"].Value, node.Attributes["value"].Value);
						}
					}
				}
			}
			else
			{
				throw new Exception($"The file '{ffnConfig}' does not exist!");
			}

			return retVal;
		}

		/// <summary>
		/// Gets the full file name of the JobProcessor's config file.
		/// </summary>
		/// <returns></returns>
		public static string GetJobProcessorConfigFfnByVaultProduct()
		{
			// Resolves to the product's folder that the running process started from.
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Vault.Job.Processor.exe.Config");
		}

		/// <summary>
		/// Create or Set a new SchedJob by parameters
		/// </summary>
		/// <param name="vltCn"></param>
		/// <param name="sJob">Must contain valid Typ, ExecFreq and Priority</param>
		/// <param name="removeObsoleteSchedJobs">Default = false</param>
		/// <returns></returns>
		public static SchedJob SetSchedJob(Connection vltCn, SchedJob sJob, bool removeObsoleteSchedJobs = false)
		{
			SchedJob retVal = null;
			// Each step sets callingMethod before it runs, so the wrapped exception names the step
			// that failed.
			string callingMethod = "";

			List<long> obsoleteJobList = new List<long>();
			try
			{
				callingMethod = "Validation";

				// Blank Descr falls back to Typ; Priority and ExecFreq below 1 are raised to 1.
				// These changes are written into the caller's object.
				if (sJob == null || string.IsNullOrWhiteSpace(sJob.Typ))
					throw new Exception("No SchedJob or no SchedJob type is given!");
				if (string.IsNullOrWhiteSpace(sJob.Descr))
					sJob.Descr = sJob.Typ;
				if (sJob.Priority < 1)
					sJob.Priority = 1;
				if (sJob.ExecFreq < 1)
					sJob.ExecFreq = 1;

				callingMethod = "GetScheduledJobs";
				var schedJobs = vltCn.WebServiceManager.JobService.GetScheduledJobs();
				callingMethod = "KnowledgeVaultService";
				// FirstOrDefault is dereferenced directly, so a connection whose vault name is not
				// among the knowledge vaults ends in an exception, wrapped below with the step
				// "KnowledgeVaultService".
				var onSiteVault = vltCn.WebServiceManager.FilestoreVaultService.GetAllKnowledgeVaults().FirstOrDefault(e => e.Name.Equals(vltCn.Vault, StringComparison.CurrentCultureIgnoreCase)).Id;

				if (schedJobs == null)
					schedJobs = new SchedJob[] { };

				callingMethod = "SearchSchedJobs";
				// Walks the list from the end; each on-site job of this vault with the same type
				// is either kept as the single match or queued for deletion. Only the first hit,
				// counted from the end, with equal frequency, description and params is reused;
				// any further equal hits also count as obsolete.
				for (int i = schedJobs.Length - 1; i > -1; i--)
				{
					if (schedJobs[i].IsOnSite && schedJobs[i].VaultId == onSiteVault && sJob.Typ.Equals(schedJobs[i].Typ, StringComparison.InvariantCultureIgnoreCase))
					{
						// Description is compared case sensitively here, while the type above is
						// compared ignoring case.
						if (retVal == null && sJob.ExecFreq == schedJobs[i].ExecFreq && sJob.Descr.Equals(schedJobs[i].Descr) && JobParams.JobsParamsEqual(sJob.ParamArray, schedJobs[i].ParamArray))
						{
							retVal = schedJobs[i];
						}
						else
						{
							obsoleteJobList.Add(schedJobs[i].Id);
						}
					}
				}

				// Deletion happens before the new job is added, so a failure here leaves no new
				// job created.
				if (removeObsoleteSchedJobs)
				{
					callingMethod = "RemoveObsoleteSchedJobs";
					foreach (var jobId in obsoleteJobList)
					{
						vltCn.WebServiceManager.JobService.DeleteScheduledJob(jobId);
					}
				}

				// Without a reusable match a new scheduled job is added, even when obsolete ones
				// were left in place because removeObsoleteSchedJobs is false, so duplicates of
				// the same type can pile up.
				if (retVal == null)
				{
					callingMethod = "SetNewSchedJob";
					// The first run is pushed at least 65 seconds into the future, so an ExecDate
					// of DateTime.MinValue or one in the past becomes now + 65 s.
					if (sJob.ExecDate < DateTime.Now.AddSeconds(65))
						sJob.ExecDate = DateTime.Now.AddSeconds(65);
					callingMethod = "AddScheduledJob";
					retVal = vltCn.WebServiceManager.JobService.AddScheduledJob(sJob.Typ, sJob.Descr, sJob.ParamArray, sJob.Priority, sJob.ExecDate, sJob.ExecFreq);
				}
			}
			catch (Exception ex)
			{
				throw new Exception(AdminMaster.GetExceptionMessage(ex, callingMethod, MethodBase.GetCurrentMethod()));
			}
			return retVal;
		}

		/// <summary>
		/// Delete all scheduled jobs of the given job type. Returns the number of deleted schedJobs!
		/// </summary>
		/// <param name="vltCn"></param>
		/// <param name="schedJobTyp"></param>
		/// <returns></returns>
		public static int DeleteSchedJobs(Connection vltCn, string schedJobTyp)
		{
			var retVal = 0;
			var onSiteVault = vltCn.WebServiceManager.FilestoreVaultService.GetAllKnowledgeVaults().FirstOrDefault(e => e.Name.Equals(vltCn.Vault, StringComparison.CurrentCultureIgnoreCase)).Id;
			var schedJobs = vltCn.WebServiceManager.JobService.GetScheduledJobs();

			if (schedJobs == null)
				schedJobs = new SchedJob[] { };

			// Every on-site job of this vault whose type matches, ignoring case, is deleted
			// whatever its params; the count is the number of delete calls made.
			for (int i = schedJobs.Length - 1; i > -1; i--)
			{
				if (schedJobs[i].IsOnSite && schedJobs[i].VaultId == onSiteVault && schedJobTyp.Equals(schedJobs[i].Typ, StringComparison.InvariantCultureIgnoreCase))
				{
					vltCn.WebServiceManager.JobService.DeleteScheduledJob(schedJobs[i].Id);
					retVal++;
				}
			}
			return retVal;
		}
	}
}
