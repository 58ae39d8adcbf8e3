namespace Luck.Garvetra.Application
{
    /// <summary>
    /// TaskType of a tbl_do_task_log row written by the statistics exports: the 1 of an export task,
    /// as the other exports write it.
    /// </summary>
    public enum StatisticsWorkTypeEnum
    {
        StatisticsWork = 1
    }
}
