namespace Luck.Garvetra.Application
{
    /// <summary>BillType of a pre-payment log: 6 a card paid for online (the payment callback saves the member card from its detail).</summary>
    public enum PrePaymentBillType
    {
        领卡订单 = 6
    }
}
