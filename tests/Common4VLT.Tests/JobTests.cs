/*
 * Checks the job layer against a VaultServer reached through a Connection that each test builds
 * fresh through TestServer.Connect. Tests build job parameters, jobs, scheduled jobs and
 * published-file reports. They call JobMaster, PendingReporter, JobProcessorServices or Provider,
 * then read back the server's JobQueue and SchedJobs and the rows left in SqlConnection.Databases.
 * Config files are written beside the test assembly or into the base directory and removed in
 * finally blocks, so a failing assert does not leave them behind for the next test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Connectivity.JobProcessor.Extensibility;
using Autodesk.Connectivity.WebServices;
using Autodesk.Connectivity.WebServicesTools;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Ixsato.EVVETIA.Common4VLT;
using Ixsato.EVVETIA.Common4VLT.Properties;
using Ixsato.EVVETIA.Common4VLT.VaultPublisher;
using Microsoft.Data.SqlClient;
using Xunit;
using Ent = Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Job = Ixsato.EVVETIA.Common4VLT.Job;

namespace Common4VLT.Tests
{
    /// <summary>Runs alone: it redirects the console and loads a DLL that opens a window, which can crash Mono beside other tests.</summary>
    [CollectionDefinition(nameof(JobTests), DisableParallelization = true)] public class JobTestsAlone { }

    /// <summary>
    /// The collection name matches JobTestsAlone's definition, which turns off parallel runs for
    /// every fact in this class.
    /// </summary>
    [Collection(nameof(JobTests))]
    public class JobTests
    {
        /// <summary>
        /// xUnit makes a new instance for each fact, so every test starts with its own server,
        /// empty job queue and connection.
        /// </summary>
        readonly VaultServer server = new VaultServer();
        readonly Connection cn;
        /// <summary>
        /// The JobService comes from the connection's WebServiceManager, so JobMaster calls through
        /// js and entity lookups through cn reach the same server.
        /// </summary>
        readonly JobService js;

        public JobTests() { cn = TestServer.Connect(server); js = cn.WebServiceManager.JobService; }

        /// <summary>
        /// Turns an enum value into its job type string, e.g. PublishInventorPDF gives
        /// "Ixsato.VaultPublisher.Inventor.Pdf" as checked further down.
        /// </summary>
        static string Type(JobMaster.JobTypes t) => JobMaster.GetJobTypeStringByJobTypeEnum(t);

        [Fact]
        public void JobParamsAndJobCarryNamedValues()
        {
            // Parameter names match case-insensitively: SetParam("entityid") overwrites EntityId's
            // 7 with 8, and adding "a" next to the existing "A" throws.
            var p = new JobParams("EntityId", "7");
            p.AddRange(new[] { "A", "B" }, new[] { "1", "2" });
            p.SetParam("entityid", "8");
            Assert.Equal("8", p.Parse("EntityId"));
            Assert.False(p.TryParse("C", out _));
            Assert.Throws<Exception>(() => p.Add(JobParams.CreateJobParam("a", "x")));
            // One name with zero values is a length mismatch and must throw rather than add a
            // half-filled entry.
            Assert.Throws<Exception>(() => p.AddRange(new[] { "C" }, new string[0]));
            // Equality ignores order: the three entries reversed and rebuilt through ToDict and
            // CreateJobParams still equal the original, while a set holding only EntityId=8 does
            // not.
            Assert.True(JobParams.JobsParamsEqual(p.GetAllJobParams(), JobParams.CreateJobParams(new JobParams(Enumerable.Reverse(p.ToArray())).ToDict)));
            Assert.False(JobParams.JobsParamsEqual(p.ToArray(), new JobParams("EntityId", "8").ToArray()));

            server.ChangeOrders.Add(new ChangeOrder { Id = 77, Num = "CO-1" });
            // A JobParams built from a change order entity holds exactly one entry, ChangeOrderId,
            // taken from the entity's Id 77.
            var co = new JobParams(new Ent.ChangeOrder(cn, server.ChangeOrders[0]));
            Assert.Equal(new[] { "ChangeOrderId=77" }, co.ToArray().Select(j => j.Name + "=" + j.Val));

            // The Job works on the co instance itself: AddParam with "changeorderid" replaces 77
            // with 78 inside co, and "X" is appended, giving two parameters.
            var job = new Job("T", co, "d");
            job.AddParam("changeorderid", "78");
            job.AddParam("X", "1");
            Assert.Equal(2, job.ParamsAsArray.Length);
            Assert.Equal("78", co.Parse("ChangeOrderId"));
        }

        [Fact]
        public void CreateJobQueuesOnceAndTellsDuplicatesDisabledQueueAndErrors()
        {
            // The Job is created with priority 0 but is queued with priority 1, while the mail job
            // keeps its 3 and carries the logged-in user as SendToUserId.
            JobMaster.CreateJob(js, new Job(Type(JobMaster.JobTypes.Export), new JobParams("EntityId", "5"), "Export 5", 0));
            Assert.True(JobMaster.CreateJobSendMail(js, 3, "Mail", server.LoggedInUserId, "Hi", "Body", out var msg));
            Assert.Equal("", msg);
            Assert.Equal(new[] { "Ixsato.Export 1", "Ixsato.SendMail 3" }, server.JobQueue.Select(j => j.JobType + " " + j.Priority));
            Assert.Equal(server.LoggedInUserId.ToString(), server.JobQueue[1].ParamArray.Single(p => p.Name == "SendToUserId").Val);

            // Queuing the same type with the same EntityId again still returns true, but the
            // message names the duplicate and the queue stays at two entries, for both overloads.
            Assert.True(JobMaster.CreateJob(js, "Ixsato.Export", new JobParams("EntityId", "5").ToArray(), 5, "again", out msg));
            Assert.Contains(Resources.TheJobIsAlreadyInTheQueue, msg);
            JobMaster.CreateJob(js, new Job("Ixsato.Export", new JobParams("EntityId", "5"), "again"));
            Assert.Equal(2, server.JobQueue.Count);

            // A disabled queue gives false with JobQueueDisabled. An unreachable server gives
            // false with the server's session-ended text in the message. Neither case adds to the
            // queue.
            server.JobQueueEnabled = false;
            Assert.False(JobMaster.CreateJob(js, "Ixsato.Export", null, 5, "off", out msg));
            Assert.Equal(Resources.JobQueueDisabled, msg);
            server.JobQueueEnabled = true;
            server.IsReachable = false;
            Assert.False(JobMaster.CreateJob(js, "Ixsato.Export", null, 5, "down", out msg));
            Assert.Contains("The server session has ended.", msg);
            Assert.Equal(2, server.JobQueue.Count);
        }

        [Fact]
        public void JobTypesComeFromDescriptionsAndTheHandlerConfig()
        {
            // Type strings come from the enum descriptions, and Other maps to the plain word
            // "Other".
            Assert.Equal("Ixsato.VaultPublisher.Inventor.Pdf", Type(JobMaster.JobTypes.PublishInventorPDF));
            Assert.Equal("Other", Type(JobMaster.JobTypes.Other));
            // IsJobType compares case-insensitively, and it accepts a SchedJob as well as a Job.
            Assert.True(JobMaster.IsJobType(new Job("ixsato.import"), JobMaster.JobTypes.Import));
            Assert.False(JobMaster.IsJobType(new SchedJob { Typ = "Ixsato.Import" }, JobMaster.JobTypes.Export));

            var asm = typeof(JobTests).Assembly;
            // The handler config is looked up at the test assembly path with ".dll" replaced by
            // ".config".
            string config = asm.Location.Replace(".dll", ".config");
            System.IO.File.WriteAllText(config, "<configuration type='Autodesk.Connectivity.JobProcessor.Extensibility.Configuration'>" +
                "<handler JobType='Ixsato.Import' AssemblyQualifiedName='H.Import, H'/><Handler JobType='Ixsato.import' AssemblyQualifiedName='H.Other, H'/>" +
                "<Handler JobType='Other.Job' AssemblyQualifiedName='H.Other, H'/></configuration>");
            // Of the three handler entries, only the first Ixsato.Import mapping comes back. The
            // case-variant repeat and the Other.Job entry are not returned.
            try { Assert.Equal(new[] { "Ixsato.Import=H.Import, H" }, JobMaster.GetAllRegisteredJobTypes(asm).Select(k => k.Key + "=" + k.Value)); }
            finally { System.IO.File.Delete(config); }
            // Once the config file is gone, the call throws and names
            // ErrorCollectingAllRegisteredJobTypesBy in its message.
            Assert.Contains(Resources.ErrorCollectingAllRegisteredJobTypesBy, Assert.Throws<Exception>(() => JobMaster.GetAllRegisteredJobTypes(asm)).Message);
        }

        [Fact]
        public void GetEntityByJobBuildsEachEntityClass()
        {
            // One entity of each class is built. Each entity is turned into job parameters and
            // back through GetEntityByJob, which must return the same type, iteration id and name.
            server.ChangeOrders.Add(new ChangeOrder { Id = server.NewId(), Num = "CO-9" });
            var custEnt = server.AddCustomEntity("Tool");
            server.Items.Add(new Item { Id = server.NewId(), MasterId = 500, ItemNum = "100-1" });
            server.Files.Add(new Autodesk.Connectivity.WebServices.File { Id = server.NewId(), MasterId = 600, Name = "a.ipt", FolderId = server.Folders[0].Id });
            var entities = new Ent.IEntity[] { new Ent.ChangeOrder(cn, server.ChangeOrders[0]), new Ent.CustomObject(cn, custEnt), new Ent.ItemRevision(cn, server.Items[0]),
                new Ent.FileIteration(cn, server.Files[0]), new Ent.Folder(cn, server.Folders[0]) };
            foreach (var e in entities)
            {
                var found = JobMaster.GetEntityByJob(cn, new Job("T", new JobParams(e), "d"));
                Assert.Equal((e.GetType(), e.EntityIterationId, e.EntityName), (found.GetType(), found.EntityIterationId, found.EntityName));
            }
            // An ITEMID key selects ClassIds.ITEM, and its value 4 is parsed into the out id.
            Assert.Equal(Enums.ClassIds.ITEM, JobMaster.GetEntClassByJobParms(new Dictionary<string, string> { ["ITEMID"] = "4" }, out long id));
            Assert.Equal(4, id);
            // A non-numeric id, an empty id, a lone ENTITYID key and an unknown key all throw a
            // message ending in JobParameterIsInvalidOrMissing.
            foreach (var bad in new[] { "ITEMID=x", "CHANGEORDERID=", "ENTITYID=4", "OTHER=1" })
                Assert.EndsWith(Resources.JobParameterIsInvalidOrMissing, Assert.Throws<Exception>(() =>
                    JobMaster.GetEntClassByJobParms(new Dictionary<string, string> { [bad.Split('=')[0]] = bad.Split('=')[1] }, out _)).Message);
            // A job with no parameters at all is rejected with NotHandled_ in the message.
            Assert.Contains(Resources.NotHandled_, Assert.Throws<Exception>(() => JobMaster.GetEntityByJob(cn, new Job("T"))).Message);
        }

        [Fact]
        public void SetSchedJobReusesAnEqualOneAndDeletesObsoleteOnes()
        {
            // Unset fields are filled: Descr takes the type, Priority and ExecFreq become 1,
            // VaultId is the server's, and ExecDate is at least 60 seconds ahead.
            var first = JobMaster.SetSchedJob(cn, new SchedJob { Typ = "Ixsato.Import", ParamArray = new JobParams("A", "1").ToArray() });
            Assert.Equal(("Ixsato.Import", 1, 1, server.VaultId), (first.Descr, first.Priority, first.ExecFreq, first.VaultId));
            Assert.True(first.ExecDate >= DateTime.Now.AddSeconds(60));
            // A second request with the same type in other casing, the same description, frequency
            // and parameters returns the very same object instead of adding one.
            Assert.Same(first, JobMaster.SetSchedJob(cn, new SchedJob { Typ = "ixsato.import", Descr = "Ixsato.Import", ExecFreq = 1, ParamArray = new JobParams("A", "1").ToArray() }));

            // Job 900 belongs to another vault. After a request with changed parameters and the
            // true flag, only 900 and the new job remain, so the earlier A=1 job is deleted.
            server.SchedJobs.Add(new SchedJob { Id = 900, Typ = "Ixsato.Import", IsOnSite = true, VaultId = server.VaultId + 1000 });
            var changed = JobMaster.SetSchedJob(cn, new SchedJob { Typ = "Ixsato.Import", ParamArray = new JobParams("A", "2").ToArray() }, true);
            Assert.Equal(new long[] { 900, changed.Id }, server.SchedJobs.Select(s => s.Id));
            // While the scheduled job exists, a job pointing to it by SchedJobId is not orphaned.
            // DeleteSchedJobs matches the upper-case type, removes one job, and then the same job
            // counts as orphaned.
            var import = new Job("Ixsato.Import", new JobParams("SchedJobId", changed.Id.ToString()), "");
            Assert.False(JobMaster.IsCreatedByNotExistingSchedJob(cn, import));
            Assert.Equal(1, JobMaster.DeleteSchedJobs(cn, "IXSATO.IMPORT"));
            Assert.True(JobMaster.IsCreatedByNotExistingSchedJob(cn, (IJob)import));
            // An Export job carrying SchedJobId 1 is reported false.
            Assert.False(JobMaster.IsCreatedByNotExistingSchedJob(cn, new Job("Ixsato.Export", new JobParams("SchedJobId", "1"), "")));
            // A SchedJob with no type is refused with "No SchedJob" in the message.
            Assert.Contains("No SchedJob", Assert.Throws<Exception>(() => JobMaster.SetSchedJob(cn, new SchedJob())).Message);
        }

        [Fact]
        public void JobProcessorSettingsComeFromItsConfigFile()
        {
            string ffn = JobMaster.GetJobProcessorConfigFfnByVaultProduct();
            // The config path is the base directory plus "Vault.Job.Processor.exe.Config". Reading
            // settings before the file exists throws a message that contains that path.
            Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Vault.Job.Processor.exe.Config"), ffn);
            Assert.Contains(ffn, Assert.Throws<Exception>(() => JobMaster.GetJobProcessorAppSettings(cn)).Message);
            try
            {
                System.IO.File.WriteAllText(ffn, "<configuration><appSettings><Add key='Other' value='1'/></appSettings></configuration>");
                // Without a PeriodInMinutes key, the period falls back to 10 minutes.
                Assert.Equal(10, JobMaster.GetJobProcessorPeriodInMinutes(cn));
                System.IO.File.WriteAllText(ffn, "<configuration><appSettings><add key='PeriodInMinutes' value='3'/><Add key='X' value='1'/></appSettings></configuration>");
                Assert.Equal(3, JobMaster.GetJobProcessorPeriodInMinutes(cn));
                // Both "add" and "Add" elements are counted, giving two settings.
                Assert.Equal(2, JobMaster.GetJobProcessorAppSettings(cn).Count);
            }
            finally { System.IO.File.Delete(ffn); }
        }

        [Fact]
        public void JobProcessorServicesPrintByLevelAndCollectErrors()
        {
            // Console output is captured, and the original writer is put back in finally so later
            // tests print normally even if an assert fails.
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                // Construction already writes a DEBUG JobStart line. Warnings print as CM, while
                // errors and exceptions print as ERROR and are kept in Errors as "context:
                // message". Progress prints as JobProgress with a percent sign.
                var services = new JobProcessorServices(cn);
                services.Log("careful", MessageType.eWarning);
                services.Log("broken", MessageType.eError);
                services.Log(new InvalidOperationException("bad state"), "step 2");
                services.ReportProgress(40);
                Assert.Equal(new[] { "broken", "step 2: bad state" }, services.Errors);
            }
            finally { Console.SetOut(console); }
            var expected = new[] { "DEBUG     | " + Resources.JobStart + " ", "CM        | careful", "ERROR     | broken", "ERROR     | step 2: bad state", "JobProgress | " + Resources.JobProgress + " 40%" };
            var lines = output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(expected.Length, lines.Length);
            // The first 11 characters of each line are skipped, so only the level column and the
            // text are compared.
            for (int i = 0; i < lines.Length; i++) Assert.StartsWith(expected[i], lines[i].Substring(11));
        }

        [Fact]
        public void ReportJobReportsEachPublishedFileAndQueuesThePostProcessJob()
        {
            var job = new Job(Type(JobMaster.JobTypes.PublishInventorPDF), new JobParams(), "Publish", 5);
            // Extra parameters come from a connection string, a flag, the ids 4 and 12, and the
            // values 31 and 41, which show up again in every reported row.
            foreach (var p in PendingReporter.GetAdditionalJobParams("Data Source=sql01;Initial Catalog=EcJobs", false, new[] { 4, 12 }, 31, 41))
                job.AddParam(p.Name, p.Val);
            var file = new Autodesk.Connectivity.WebServices.File { Id = server.NewId(), MasterId = server.NewId(), Name = "a.ipt", FolderId = server.Folders[0].Id };
            server.Files.Add(file);
            // The two published names and their entity ids are paired by position in the
            // '|'-separated lists; the pdf has entity id -1 and a.ipt has the vault file's id.
            job.AddParam(PublishersKeyWords.PublishedFullFileNames, "C:\\Pub\\it's.pdf|C:\\Pub\\a.ipt");
            job.AddParam(PublishersKeyWords.PublishedEntityIds, "-1|" + file.Id);
            // The EcJobs table is removed so the reporter starts with no rows and the row and
            // queue counts below start from zero.
            SqlConnection.Databases.Remove("EcJobs");

            var reporter = new PendingReporter(cn);
            var post = reporter.ReportJob(job, JobOutcome.Success, "done");
            var rows = SqlConnection.Databases["EcJobs"];
            // The pdf gives one row with a plain path, its apostrophe kept as is. The vault file
            // gives one row for each id 4 and 12, with its vault path or its link text.
            Assert.Equal(new[] { "1|done|31|41|-1|30|NULL|NULL|C:\\Pub\\it's.pdf", "1|done|31|41|-1|4|OBJECT_TYPE_FILE|$/a.ipt|$/a.ipt", "1|done|31|41|-1|12|NULL|NULL|" + new LinkMaster(cn, new Ent.FileIteration(cn, file)).TcLinkMaster },
                rows.Select(r => string.Join("|", r.Values.Select(v => v ?? "NULL"))));
            // One post-process job is queued with priority 4 and the EcJob_id parameter. Its
            // description matches the returned job and names the data source and catalog as
            // "sql01/EcJobs".
            Assert.Equal(new[] { "Ixsato.Export.PostProcess 4 EcJob_id=3" }, server.JobQueue.Select(q => q.JobType + " " + q.Priority + " " + string.Join(",", q.ParamArray.Select(p => p.Name + "=" + p.Val))));
            Assert.Equal(post.Description, server.JobQueue[0].Description);
            Assert.Contains("sql01/EcJobs", post.Description);
            // A second report with one pdf appends exactly one row, at index 3, after the first
            // three.
            job = new Job(job.JobType, new JobParams(job.Params), "Publish", 5);
            job.AddParam(PublishersKeyWords.PublishedFullFileNames, "C:\\Pub\\b.pdf");
            job.AddParam(PublishersKeyWords.PublishedEntityIds, "-1");
            reporter.ReportJob(job, JobOutcome.Success, "done");
            Assert.Equal(new[] { "C:\\Pub\\b.pdf" }, rows.Skip(3).Select(r => r["VaultFileName"]));

            // With PendingPublication set to False, ReportJob returns null. Without DI_EcLink_id
            // it throws, and neither call adds rows or queued jobs.
            job.AddParam(PublishersKeyWords.PendingPublication, "False");
            Assert.Null(new PendingReporter(cn).ReportJob(job));
            job.Params.Remove("DI_EcLink_id");
            Assert.Contains("The job parameter DI_EcLink_id is missing.", Assert.Throws<Exception>(() => new PendingReporter(cn).ReportJob(job)).Message);
            Assert.Equal(4, rows.Count);
            Assert.Equal(2, server.JobQueue.Count);
        }

        [Fact]
        public void ProviderLoadsThePublisherConfigDll()
        {
            // The publisher configuration DLL is copied from the test folder to
            // Provider.VpcDllFfn. Deleting it first makes ShowConfigDialog fail with "not found".
            string dll = Path.Combine(Path.GetDirectoryName(typeof(JobTests).Assembly.Location), "Ixsato.EVVETIA.PublisherConfig.dll");
            System.IO.File.Delete(Provider.VpcDllFfn);
            Assert.Contains("The publisher configuration DLL was not found", Assert.Throws<Exception>(() => new Provider(cn).ShowConfigDialog("FILE")).Message);
            System.IO.File.Copy(dll, Provider.VpcDllFfn, true);

            var provider = new Provider(cn);
            // With the DLL in place, a folder and the "Pdf" config name yield at least one
            // publisher job. The ITEM dialog is then closed if it is still open.
            Assert.NotEmpty(provider.GetPublisherJobsByEntityAndConfigNames(new Ent.Folder(cn, server.Folders[0]), new List<string> { "Pdf" }));
            provider.ShowConfigDialog("ITEM");
            Application.OpenForms["ITEM"]?.Close();
        }
    }
}
