namespace Luck.Garvetra.Data.Enums
{
    /// <summary>TaskType of tbl_do_task_log as the count-card export names it: 1 is a report export;
    /// 10 the company-data initialisation the InitData action queues; 24 the batch commission-plan sync.</summary>
    public enum TaskType
    {
        Plan = 1,
        Initialization = 10,
        BatchSyncCommissionPlan = 24
    }
}
