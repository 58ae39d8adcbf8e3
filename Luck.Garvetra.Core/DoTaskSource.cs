namespace Luck.Garvetra.Core
{
    /// <summary>tbl_do_task_log.ReportType (TaskReportTypeEnum) of the report exports: oil sales 118, returns 119, goods sales summary 120, payment types 121, gift redemptions 122.</summary>
    public enum DoTaskSource
    {
        加油记录导出 = 118,
        退货记录导出 = 119,
        分类销售表导出 = 120,
        支付通道导出 = 121,
        赠送记录导出 = 122
    }
}
