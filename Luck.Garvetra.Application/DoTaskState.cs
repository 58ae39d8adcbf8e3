namespace Luck.Garvetra.Application
{
    /// <summary>
    /// TaskState of a tbl_do_task_log row under the names the bulk tasks use: 1 waiting, 4 running,
    /// 5 paused (the states the other bulk tasks check before starting another).
    /// </summary>
    public enum DoTaskState
    {
        等待运行 = 1,
        正在运行 = 4,
        暂停任务 = 5
    }
}
