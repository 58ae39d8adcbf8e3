namespace Luck.Garvetra.Application
{
    /// <summary>
    /// State of a queued order task: 0 waiting.
    /// </summary>
    public enum OrderTaskQueueStateEnum
    {
        Wait = 0
    }
}
