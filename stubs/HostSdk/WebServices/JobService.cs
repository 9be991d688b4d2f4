// Stand-in for the SDK's JobService: the job queue and scheduled jobs.
using System;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class JobService
    {
        readonly VaultServer _server;
        internal JobService(VaultServer server) { _server = server; }

        public void AddJob(string jobType, string description, JobParam[] paramArray, int priority) => throw VaultServer.Later("jobs");
        public SchedJob[] GetScheduledJobs() => throw VaultServer.Later("jobs");
        public void DeleteScheduledJob(long schedJobId) => throw VaultServer.Later("jobs");
        public SchedJob AddScheduledJob(string jobType, string description, JobParam[] paramArray, int priority, DateTime execDate, int execFrequency) => throw VaultServer.Later("jobs");
    }
}
