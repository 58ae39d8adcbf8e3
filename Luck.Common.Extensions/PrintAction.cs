namespace Luck.Common.Extensions
{
    /// <summary>
    /// The print actions named by <see cref="PrintAttribute"/> on the ticket-content builders.
    /// </summary>
    public enum PrintAction
    {
        THANYOU_TOP_UP,
        THANYOU_RECHARGE_COUNT,
        THANYOU_SALE_REFUND,
        THANYOU_POINT_ADJUST,
        THANYOU_MEMBER_DELAY,
        THANYOU_MRMBER_MONEY_WITH_DRAW,
        THANYOU_MONEY_TRANSFER,
        THANKYOU_REPORT_SELLING_CARD,
        THANYOU_MP_GOODS_CONSUME,
        MP_CONSUME_ORDER_CONTENT,
        THANYOU_MP_QUICK_PAY,
        THANYOU_SHIFT_TURN_OVER
    }
}
