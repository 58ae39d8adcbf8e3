namespace Luck.Garvetra.Application
{
    /// <summary>
    /// TaskState of a new tbl_do_task_log row under the names the exports write it with: each is the
    /// 1 of a task written and waiting for the export service to run it.
    /// </summary>
    public enum TaskStateEnum
    {
        Created = 1,
        Wait = 1,
        WaitHandle = 1,
        TaskWaiting = 1,
        待执行 = 1,
        HandlingState = 1,
        state_working = 1,
        Zhixingzhong = 1,
        执行中 = 1,
        Doing = 1,
        EXECUTING = 1,
        Executing = 1
    }
}
