namespace Luck.Garvetra.Core
{
    /// <summary>tbl_do_task_log.TaskType of the batch count-combo sync (23, what CountComboGoodsService writes).</summary>
    public enum SysTaskTypeEnum
    {
        BatchSyncCountCombo = 23
    }
}
