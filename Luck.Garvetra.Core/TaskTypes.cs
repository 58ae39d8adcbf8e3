namespace Luck.Garvetra.Core
{
    /// <summary>tbl_do_task_log.TaskType: 1 an export, 9 the batch member-level adjustment, 22 the batch member delay (what MemberLevelService and MemCardService write).</summary>
    public enum TaskTypes
    {
        Export = 1,
        BatchAdjustmentLevel = 9,
        MemberDelayBatch = 22
    }
}
