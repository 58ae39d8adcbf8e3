namespace Luck.Garvetra.Core
{
    /// <summary>tbl_do_task_log.TaskType: 1 an export, 9 the batch member-level adjustment, 22 the batch member delay (what MemberLevelService and MemCardService write).</summary>
    public static class TaskTypes
    {
        public const int Export = 1;
        public const int BatchAdjustmentLevel = 9;
        public const int MemberDelayBatch = 22;
    }
}
