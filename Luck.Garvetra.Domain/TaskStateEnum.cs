namespace Luck.Garvetra.Domain
{
    /// <summary>
    /// TaskState of a tbl_do_task_log row as the statistics exports write it (Domain.TaskStateEnum):
    /// NotRun is the 1 of a task written and not yet run by the export service.
    /// </summary>
    public enum TaskStateEnum
    {
        NotRun = 1
    }
}
