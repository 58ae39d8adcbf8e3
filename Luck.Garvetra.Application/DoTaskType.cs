namespace Luck.Garvetra.Application
{
    /// <summary>
    /// TaskType of tbl_do_task_log as DoTaskLogService and its callers name it. Export is the
    /// 1 that the report exports write; Venue is the 6 that GetVenueTaskList reads.
    /// </summary>
    public enum DoTaskType
    {
        Export = 1,
        后台报表 = Export,
        export = Export,
        InitalDeposit = 2,
        OpenCard = 3,
        Recharge = 4,
        Sale = 5,
        Venue = 6,
        Push = 7,
        批量新增房台 = 8
    }
}
