using Luck.Garvetra.Data;

namespace Luck.Garvetra.Core
{
    /// <summary>
    /// The id generator under the name the services use (IdWorker.Current.nextId()); the ids
    /// come from IdWorkerUU.
    /// </summary>
    public class IdWorker : IdWorkerUU
    {
    }
}
