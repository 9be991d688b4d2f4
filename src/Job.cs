/*
 * Implements the job processor's IJob interface as a mutable holder for a job type, string
 * parameters, description, priority, id and vault name. One constructor starts from an empty
 * case-insensitive parameter map. The other takes its map from a JobParams through ToDict. Both
 * then call InitDefaults. AddParam inserts or overwrites entries, and ParamsAsArray turns the
 * current map back into JobParam values through JobParams.
 */
using Autodesk.Connectivity.JobProcessor.Extensibility;
using Autodesk.Connectivity.WebServices;
using System;
using System.Collections.Generic;

using IJob = Autodesk.Connectivity.JobProcessor.Extensibility.IJob;

namespace Ixsato.EVVETIA.Common4VLT
{
    public class Job : IJob
    {
        private string _JobType;
        private Dictionary<string, string> _Params;
        private string _Description;
        private int _Priority;
        private long _Id;
        private string _VaultName;

        public Job(string jobName)
        {
            JobType = jobName;
            // Keys compare without regard to case, so "Path" and "path" name the same parameter.
            // The other constructor keeps whatever comparer the dictionary from ToDict has.
            Params = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            Description = string.Empty;
            // This matches the default of the other constructor's priority argument.
            Priority = 10;
            InitDefaults();
        }

        public Job(string jobName, JobParams jobParams, string description, int priority = 10)
        {
            JobType = jobName;
            Params = jobParams.ToDict;
            Description = description;
            Priority = priority;
            InitDefaults();
        }

        /// <summary>
        /// Both constructors call this, so every new job starts with Id -1 and no vault name.
        /// </summary>
        private void InitDefaults()
        {
            Id = -1;
            VaultName = null;
        }

        public string JobType { get => _JobType; set => _JobType = value; }
        public Dictionary<string, string> Params { get => _Params; set => _Params = value; }
        /// <summary>
        /// The explicit implementation hands interface callers the same dictionary, so entries
        /// added through AddParam are visible to them.
        /// </summary>
        IDictionary<string, string> IJob.Params => Params;
        public string Description { get => _Description; set => _Description = value; }
        public int Priority { get => _Priority; set => _Priority = value; }
        public long Id { get => _Id; set => _Id = value; }
        public string VaultName { get => _VaultName; set => _VaultName = value; }
        public JobParam[] ParamsAsArray { get => new JobParams(Params).ToArray(); }

        /// <summary>
        /// Adds a new key or overwrites an existing one, so a repeated name never throws the way
        /// Dictionary.Add would. With the first constructor's comparer, AddParam("A","1") followed
        /// by AddParam("a","2") leaves one entry with value "2".
        /// </summary>
        public void AddParam(string paramName, string paramValue)
        {
            if (Params.ContainsKey(paramName))
            {
                Params[paramName] = paramValue;
                return;
            }

            Params.Add(paramName, paramValue);
        }
    }
}
