namespace Luck.Garvetra.Application
{
    /// <summary>
    /// OrderType of a temporary order waiting for its online payment, numbered as OrderTypeEnum (905 an SMS package bought by the company; QuickConsumeOrder 27 the 买单 kept as its whole request, as OrderBusinessService keeps a pending order of type 27 and AdvanceChargeService reads it back); MPro and ST the sources of a reservation (3 the mini program, 4 the cashier).
    /// </summary>
    public enum OrderSource
    {
        QuickConsumeBill = 1,
        QuickConsumeOrder = 27,
        GoodsConsumeBill = 2,
        MPro = 3,
        ST = 4,
        WxMallConsumeBill = 7,
        VenuePayment = 9,
        OilsConsumeBill = 10,
        TopupBill = 11,
        RechargeCountBill = 12,
        ReservationOrder = 14,
        MpGroupConsumeCacheBill = 16,
        MpGroupConsumeBill = 17,
        MpQuickPay = 18,
        MPIndependentPayPublic = 21,
        ExchangeGiftCard = 24,
        SelfServiceMarketingCenter = 905
    }
}
