using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Data.CompanyEnum
{
    /// <summary>
    /// Status of an online (mall) order in tbl_order_log, the numbers of OrderStatusEnum and of the
    /// member's order tabs: 0 unpaid, 1 paid and waiting to be sent, 2 sent, 3 received, 5 cancelled,
    /// 6 a refund asked for, 7 refunded, 8 waiting to be picked up (written off), 10 a refund waiting
    /// for the shop to carry on (carried on it becomes 9).
    /// </summary>
    public enum OnlineOrderStatus
    {
        NotPay = (int)OrderStatusEnum.Unpaid,
        WaitDelivery = (int)OrderStatusEnum.Paid,
        Shipped = (int)OrderStatusEnum.Delivered,
        RealisticDelivery = (int)OrderStatusEnum.Delivered,
        Finish = (int)OrderStatusEnum.Recived,
        CancelOrder = (int)OrderStatusEnum.Cancelled,
        WillRefund = (int)OrderStatusEnum.Refunding,
        Refund = (int)OrderStatusEnum.Refunded,
        NotReceived = (int)OrderStatusEnum.NoWriteOff,
        WaitRefund = 10
    }
}
