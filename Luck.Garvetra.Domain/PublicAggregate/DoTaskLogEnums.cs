namespace Luck.Garvetra.Domain.PublicAggregate
{
    /// <summary>Report types (tbl_do_task_log.ReportType, TaskReportTypeEnum values) of the staff and shift exports.</summary>
    public static class DoTaskLogEnums
    {
        public static class TaskTypes
        {
            public const int 交接班报表 = 110;
            public const int 服务提成_提成明细 = 111;
            public const int 导出销售明细_员工提成_产品 = 113;
            public const int 服务提成_提成明细明细 = 143;
            public const int 导出销售卡支付明细 = 144;
        }
    }
}
