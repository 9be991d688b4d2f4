// Stand-in for the job processor's extensibility types: a job, the processor's services, outcomes and message types.
namespace Autodesk.Connectivity.JobProcessor.Extensibility
{
    public interface IJob { } public interface IJobProcessorServices { } public enum JobOutcome { Success } public enum MessageType { eWarning, eError }
}
