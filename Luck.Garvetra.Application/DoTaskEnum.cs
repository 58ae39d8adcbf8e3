namespace Luck.Garvetra.Application
{
    /// <summary>TaskType of a tbl_do_task_log row that syncs the head shop's combo commission plans to the shops (beside 23 and 24, the count-combo and combo goods syncs; the number is a guess).</summary>
    public enum DoTaskEnum
    {
        SyncCommissionPlanInfo = 25
    }
}
