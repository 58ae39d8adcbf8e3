namespace Luck.Garvetra.Application
{
    /// <summary>State of an order task queue row: 0 not yet run, 1 running.</summary>
    /// <summary>State of a tbl_order_task_queue row: 0 not begun, 1 under way.</summary>
    public enum OrderTaskStateEnum
    {
        UnBegin = 0,
        正在进行 = 1
    }
}
