// Stand-in for the job processor's services to a running job, with its outcomes and message types.
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;

namespace Autodesk.Connectivity.JobProcessor.Extensibility
{
    public interface IJobProcessorServices
    {
        Connection Connection { get; }
        void Log(string msg, MessageType msgType);
    }

    public enum JobOutcome { Success, Failure }

    public enum MessageType { eWarning, eError }
}
