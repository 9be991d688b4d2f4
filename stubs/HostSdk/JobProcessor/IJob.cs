// Stand-in for the job processor's job interface.
using System.Collections.Generic;

namespace Autodesk.Connectivity.JobProcessor.Extensibility
{
    public interface IJob
    {
        long Id { get; }
        string VaultName { get; }
        string JobType { get; }
        string Description { get; }
        int Priority { get; }
        IDictionary<string, string> Params { get; }
    }
}
