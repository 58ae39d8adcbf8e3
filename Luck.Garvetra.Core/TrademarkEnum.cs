namespace Luck.Garvetra.Core
{
    /// <summary>The task kinds the coupon and oil report exports check and write under: CHDEV is the export task type (tbl_do_task_log.TaskType 1).</summary>
    public static class TrademarkEnum
    {
        public enum Type
        {
            CHDEV = 1
        }
    }
}
