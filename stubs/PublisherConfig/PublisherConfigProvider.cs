// Stand-in for the publisher configuration provider DLL that VaultPublisher.Provider loads by reflection.
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Connectivity.JobProcessor.Extensibility;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Ixsato.EVVETIA.Common4VLT;
using Ixsato.EVVETIA.Common4VLT.VaultPublisher;

namespace Ixsato.EVVETIA.PublisherConfig
{
    public class PublisherConfigProvider
    {
        readonly Connection _connection;

        public PublisherConfigProvider(Connection connection) { _connection = connection; }

        /// <summary>One publishing job for the entity per configuration name.</summary>
        public List<IJob> GetPublisherJobsByEntityAndConfigNames(IEntity sourceEntity, List<string> configNames)
        {
            var jobs = new List<IJob>();
            foreach (string name in configNames)
            {
                var job = new Job(JobMaster.GetJobTypeStringByJobTypeEnum(JobMaster.JobTypes.Publish), new JobParams(sourceEntity), name + ": " + sourceEntity.EntityName) { VaultName = _connection.Vault };
                job.AddParam(PublishersKeyWords.ConfigNames, name);
                jobs.Add(job);
            }
            return jobs;
        }

        /// <summary>Opens the configuration window of the given entity class.</summary>
        public void ShowConfigDialog(string vaultEntityClassID) => new Form { Text = "Publisher configuration " + vaultEntityClassID, Name = vaultEntityClassID }.Show();
    }
}
