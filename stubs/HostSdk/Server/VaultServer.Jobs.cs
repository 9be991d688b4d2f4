// Stand-in for the PDM server's job queue, scheduled jobs and the vaults of its file store.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Connectivity.WebServices;

namespace Autodesk.Connectivity.WebServicesTools
{
    /// <summary>A job waiting in the server's queue.</summary>
    public class QueuedJob
    {
        public long Id { get; set; }
        public string JobType { get; set; }
        public string Description { get; set; }
        public JobParam[] ParamArray { get; set; }
        public int Priority { get; set; }
    }

    public partial class VaultServer
    {
        long _vaultId;

        public List<QueuedJob> JobQueue { get; } = new List<QueuedJob>();
        public bool JobQueueEnabled { get; set; } = true;
        public List<SchedJob> SchedJobs { get; } = new List<SchedJob>();
        /// <summary>The id of this server's vault (named Vault) in its file store.</summary>
        public long VaultId => _vaultId != 0 ? _vaultId : _vaultId = NewId();

        internal static bool SameParams(JobParam[] a, JobParam[] b) =>
            new HashSet<(string, string)>((a ?? new JobParam[0]).Select(p => (p.Name, p.Val))).SetEquals((b ?? new JobParam[0]).Select(p => (p.Name, p.Val)));
    }
}
