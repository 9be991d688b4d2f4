// Stand-in for the SDK's JobService: the job queue and scheduled jobs.
using System;
using System.Linq;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class JobService
    {
        readonly VaultServer _server;
        internal JobService(VaultServer server) { _server = server; }

        /// <summary>
        /// Returns nothing in this stub, unlike the SDK's AddJob, which returns the queued Job.
        /// </summary>
        public void AddJob(string jobType, string description, JobParam[] paramArray, int priority)
        {
            _server.Check();
            if (!_server.JobQueueEnabled) throw VaultServer.Error("The job queue is disabled.", "7010");
            if (_server.JobQueue.Any(j => string.Equals(j.JobType, jobType, StringComparison.OrdinalIgnoreCase) && VaultServer.SameParams(j.ParamArray, paramArray)))
                throw VaultServer.Error("A job of type " + jobType + " with these parameters is already queued.", "7000");
            _server.JobQueue.Add(new QueuedJob { Id = _server.NewId(), JobType = jobType, Description = description, ParamArray = paramArray, Priority = priority });
        }

        public SchedJob[] GetScheduledJobs() { _server.Check(); return _server.SchedJobs.ToArray(); }

        public void DeleteScheduledJob(long schedJobId)
        {
            _server.Check();
            if (_server.SchedJobs.RemoveAll(j => j.Id == schedJobId) == 0) throw VaultServer.Error("No scheduled job with id " + schedJobId + ".");
        }

        public SchedJob AddScheduledJob(string jobType, string description, JobParam[] paramArray, int priority, DateTime execDate, int execFrequency)
        {
            _server.Check();
            var job = new SchedJob { Id = _server.NewId(), Typ = jobType, Descr = description, ParamArray = paramArray, Priority = priority, ExecDate = execDate, ExecFreq = execFrequency, IsOnSite = true, VaultId = _server.VaultId };
            _server.SchedJobs.Add(job);
            return job;
        }
    }
}
