using Autodesk.Connectivity.WebServices;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.DataManagement.Client.Framework.Vault.Currency;
using Autodesk.Connectivity.WebServicesTools;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Settings;
using Autodesk.DataManagement.Client.Framework.Vault.Folders;
using Ixsato.EVVETIA.Common4VLT.Properties;

namespace Ixsato.EVVETIA.Common4VLT
{
    /// <summary>
    /// Wraps a case-insensitive name/value dictionary that is turned into the JobParam array a
    /// queued job receives and read back by name inside the job.
    /// </summary>
    public class JobParams
    {
        /// <summary>
        /// Every constructor creates this with InvariantCultureIgnoreCase, so "entityid" and
        /// "EntityId" count as the same key. Keep that comparer when adding constructors, or
        /// lookups by JobParamNames will start to miss.
        /// </summary>
        private Dictionary<string, string> _dict;
        /// <summary>
        /// The ToString() of these members is used as the key, so renaming a member changes the
        /// parameter name written to queued jobs and read back by running jobs.
        /// </summary>
        public enum JobParamNames { EntityClassId, EntityId, ScheduledJobId, ChangeOrderId }

        /// <summary>
        /// creates an empty dictionary
        /// </summary>
        public JobParams()
        {
            // Starts empty. ToArray() then returns a zero-length array, not null.
            _dict = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// creates a dictionaries with one parameter
        /// </summary>
        /// <param name="jobParamName">the name of the name value pair</param>
        /// <param name="jobParamValue">the value of the name value pair</param>
        public JobParams(string jobParamName, string jobParamValue)
        {
            _dict = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            // A null name throws here, because Dictionary rejects null keys.
            _dict.Add(jobParamName, jobParamValue);
        }

        /// <summary>
        /// creates a dictionaries with one parameter
        /// </summary>
        /// <param name="jobParameter">the parameter that will be in the dictionary you are creating</param>
        public JobParams(JobParam jobParameter)
        {
            _dict = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            // Unlike Add(JobParam), a null jobParameter is not skipped here and fails when its
            // Name is read.
            _dict.Add(jobParameter.Name, jobParameter.Val);
        }

        /// <summary>
        /// creates a dictionaries with the input parameters
        /// </summary>
        /// <param name="jobParameters">the parameters that will be in the dictionary you are creating</param>
        public JobParams(IEnumerable<JobParam> jobParameters)
        {
            _dict = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

            // main goal is to not be null.. but if the input is null just return an empty dictionary
            if (jobParameters == null)
            {
                return;
            }

            // Two names that differ only in case count as duplicates under the comparer, and the
            // second one throws ArgumentException.
            foreach (JobParam JP in jobParameters)
            {
                _dict.Add(JP.Name, JP.Val);
            }
        }

        /// <summary>
        /// creates a dictionaries with the input parameters
        /// </summary>
        /// <param name="jobParameters">the parameters that will be in the dictionary you are creating</param>
        public JobParams(IDictionary<string, string> jobParameters)
        {
            _dict = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

            // main goal is to not be null.. but if the input is null just return an empty dictionary
            if (jobParameters == null)
            {
                return;
            }

            // The source may use a case-sensitive comparer, so keys that are distinct there can
            // collide here and throw.
            foreach (KeyValuePair<string, string> KVP in jobParameters)
            {
                _dict.Add(KVP.Key, KVP.Value);
            }
        }

        /// <summary>
        /// creates a dictionaries with two parameters, one containing the Entity class id (file or folder) 
        /// and the other containing the EntityIterationId for the object passed in.. 
        /// all you have to do to get it to a job so you can find the object you were working with is to call the ToArray() 
        /// method and pass this dictionary object,d the returned arrayt of JobParams in the extended CreateJob() call.
        /// </summary>
        /// <param name="entity">the vault object created from a full object fetch</param>
        public JobParams(IEntity entity)
        {
            _dict = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

            if (entity == null)
            {
                return;
            }

            // A change order gets only ChangeOrderId and no EntityClassId/EntityId pair. Jobs must
            // check for either shape.
            if (Enums.ParseClassId(entity) == Enums.ClassIds.CO)
            {
                // The value is EntityIterationId, not EntityMasterId, so the job receives the
                // iteration that was passed in.
                _dict.Add(JobParamNames.ChangeOrderId.ToString(), entity.EntityIterationId.ToString());
                return;
            }

            // ServerId is the class name string the server uses, for example the one that
            // ParseClassId maps to FILE.
            _dict.Add(JobParamNames.EntityClassId.ToString(), entity.EntityClass.ServerId);
            _dict.Add(JobParamNames.EntityId.ToString(), entity.EntityIterationId.ToString());
        }

        public void Add(JobParam jobParameter)
        {
            // A null parameter is ignored silently, but a duplicate name throws. AddRange relies
            // on this to skip null entries.
            if (jobParameter == null)
            {
                return;
            }

            // This is checked here so the error message names the duplicate, instead of the bare
            // ArgumentException that Dictionary.Add would throw.
            if (_dict.ContainsKey(jobParameter.Name))
            {
                throw new Exception(Resources.OnlyUniqueParameterNames + "\"" + jobParameter.Name + "\"");
            }

            _dict.Add(jobParameter.Name, jobParameter.Val);
        }

        public void Add(string name, string value)
        {
            // Null name or value is dropped without notice. A duplicate name is not checked, and
            // Dictionary.Add throws ArgumentException for it.
            if (name == null || value == null)
            {
                return;
            }

            _dict.Add(name, value);
        }

        public void AddRange(IEnumerable<JobParam> jobParameters)
        {
            if (jobParameters == null)
            {
                return;
            }

            foreach (JobParam JP in jobParameters)
            {
                Add(JP);
            }
        }

        public void AddRange(string[] names, string[] vals)
        {
            if (names == null || vals == null)
            {
                return;
            }
            // The arrays are paired by index. Names {"A","B"} with vals {"1"} throw before
            // anything is added. When the lengths match, pairs before a duplicate are kept and the
            // rest are not added.
            if (names.Length != vals.Length)
            {
                throw new Exception(Resources.NameCountMustEqualValueCount);
            }

            for (int i = 0; i < names.Length; i++)
            {
                Add(CreateJobParam(names[i], vals[i]));
            }
        }

        /// <summary>
        /// Upsert: overwrites an existing key, matched case-insensitively, and keeps the stored
        /// key's original casing. A null name throws.
        /// </summary>
        public void SetParam(string name, string value)
        {
            if (Exists(name))
            {
                _dict[name] = value;
            }
            else
            {
                _dict.Add(name, value);
            }
        }

        [Obsolete("use ToArray() instead")]
        public JobParam[] GetAllJobParams()
        {
            return ToArray();
        }

        /// <summary>
        /// Order follows the dictionary's enumeration, so callers comparing results should use
        /// JobsParamsEqual, which matches by name, not position.
        /// </summary>
        public JobParam[] ToArray()
        {
            var JPList = new List<JobParam>();
            foreach (KeyValuePair<string, string> KVP in _dict)
            {
                JPList.Add(CreateJobParam(KVP.Key, KVP.Value));
            }

            return JPList.ToArray();
        }

        [Obsolete("použij Parse()", true)]
        public string GetParmValueByName(string parmName)
        {
            // I made this one throw an exception if you want to know what the RJP dictionary does when a job is run that does not have the values you are loading
            // If you want the same behavior as GetParamValue in SharedFunctions.cs (which is tied tightly with Autodesk's PurgeOld job parms) look for TryParse().
            if (!Exists(parmName))
            {
                throw new Exception(Resources.DictionaryDoesNotContain + parmName);
            }

            return _dict[parmName];
        }
        public string Parse(string parmName)
        {
            string value = null;

            // value is assigned only when TryParse succeeds, so the exception path never returns a
            // partial value.
            if (TryParse(parmName, out value)) return value;

            throw new Exception(Resources.DictionaryDoesNotContain + parmName + Resources.TryParseMethodMightBeBetter);
        }

        /// <summary>
        /// Returns false both when the name is absent and when it is stored with a null value. Only
        /// the constructors and SetParam can store a null value, because Add(string, string) skips
        /// one.
        /// </summary>
        public bool TryParse(string parmName, out string parmValue)
        {
            parmValue = null;

            if (Exists(parmName))
            {
                parmValue = _dict[parmName];
            }

            return parmValue != null;
        }

        public bool Exists(string parmName)
        {
            return _dict.ContainsKey(parmName);
        }

        /// <summary>
        /// Returns the live inner dictionary, not a copy. Changes made through it bypass the
        /// duplicate check in Add.
        /// </summary>
        public Dictionary<string, string> ToDict
        {
            get
            {
                return _dict;
            }
        }

        public static JobParam CreateJobParam(string name, string val)
        {
            return new JobParam() { Name = name, Val = val };
        }

        /// <summary>
        /// creates a JobParam[] which is used for the ADM vault service AddJob function.
        /// </summary>
        /// <param name="ParamNamesAndVals"> a dictionary filled with the parameter names and values that you need for your job</param>
        /// <returns>a JobParam[] that can be passed to the AddJob function of the vault service</returns>
        public static JobParam[] CreateJobParams(Dictionary<string, string> ParamNamesAndVals)
        {
            var JPList = new List<JobParam>();

            // A null or empty input gives an empty array, never null.
            if (ParamNamesAndVals != null && ParamNamesAndVals.Count > 0)
            {
                foreach (KeyValuePair<string, string> KVP in ParamNamesAndVals)
                {
                    JPList.Add(CreateJobParam(KVP.Key, KVP.Value));
                }
            }

            return JPList.ToArray();
        }

        /// <summary>
        /// determines if two sets of jobs params are the same by comparing names and values
        /// </summary>
        /// <param name="jps1">one job params to compare</param>
        /// <param name="jps2">the other job params to compare</param>
        /// <returns>true if they are the same, false if not</returns>
        public static bool JobsParamsEqual(JobParam[] jps1, JobParam[] jps2)
        {
            bool same = true;

            // Null inputs become empty arrays so that the length check and the loop need no null
            // checks.
            if (jps1 == null) jps1 = new JobParam[] { };
            if (jps2 == null) jps2 = new JobParam[] { };

            // Equal lengths are required first. Together with the lookups in both directions, this
            // gives set equality when names are unique.
            if (jps1.Length == jps2.Length)
            {
                for (int i = 0; i < jps1.Length; i++)
                {
                    // Names are matched with case-sensitive string.Equals, unlike the
                    // case-insensitive dictionary. "EntityId" and "entityid" are different here.
                    var jp2 = jps2.FirstOrDefault(e => e.Name.Equals(jps1[i].Name));

                    if (jp2 == null || !string.Equals(jp2.Val, jps1[i].Val))
                    {
                        same = false;
                        break;
                    }

                    // This is the reverse lookup for the same index. It catches a name that exists
                    // only in jps2 even when jps1's names all find a match.
                    var jp1 = jps1.FirstOrDefault(e => e.Name.Equals(jps2[i].Name));
                    if (jp1 == null || !string.Equals(jp1.Val, jps2[i].Val))
                    {
                        same = false;
                        break;
                    }
                }
            }
            else
            {
                same = false;
            }

            return same;
        }
    }
}
