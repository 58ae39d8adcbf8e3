namespace Luck.Common.Print
{
    /// <summary>
    /// 打印类型
    /// </summary>
    public enum PrintType
    {
        /// <summary>
        /// 商米打印机
        /// </summary>
        Sunmi = 1,

        /// <summary>
        /// 芯烨云
        /// </summary>
        Xprinter = 2,

        /// <summary>
        /// 飞蛾云
        /// </summary>
        FeiE = 3,

        /// <summary>
        /// 科德打印机
        /// </summary>
        HK504 = 4
    }

    /// <summary>
    /// 小票类型枚举
    /// </summary>
    public enum TicketTypeEnum
    {
        /// <summary>
        /// 快速消费
        /// </summary>
        QuickConsume = 1,

        /// <summary>
        /// 商品消费
        /// </summary>
        GoodsConsume = 2,

        /// <summary>
        /// 退货
        /// </summary>
        ReturnGoods = 3,

        /// <summary>
        /// 兑换赠品
        /// </summary>
        RedeemGift = 4,

        /// <summary>
        /// 场馆消费
        /// </summary>
        VenueConsume = 5,

        /// <summary>
        /// 油卡消费
        /// </summary>
        OilsConsume = 6,

        /// <summary>
        /// 充值
        /// </summary>
        TopUp = 7,

        /// <summary>
        /// 充次
        /// </summary>
        RechargeCount = 8,

        /// <summary>
        ///休息卡消费
        /// </summary>
        ConsumeResting = 9,

        /// <summary>
        /// 积分调整
        /// </summary>
        PointAdjust = 10,

        /// <summary>
        /// 会员延期
        /// </summary>
        MemberDelay = 11,

        /// <summary>
        /// 会员取现
        /// </summary>
        MemberMoneyWithdrawal = 12,

        /// <summary>
        /// 会员转账
        /// </summary>
        MoneyTransfer = 13,

        /// <summary>
        /// 快速计次
        /// </summary>
        QuickCount = 14,

        /// <summary>
        /// 售卡
        /// </summary>
        SellingCard = 15,

        /// <summary>
        /// 免密消费
        /// </summary>
        MpConsume = 16,

        /// <summary>
        /// 免密分账
        /// </summary>
        MpGroup = 17,

        /// <summary>
        /// 微信消费
        /// </summary>
        WxMallConsume = 18,

        /// <summary>
        /// 微信兑换赠品
        /// </summary>
        WxRedeemGift = 19,

        /// <summary>
        /// 快捷支付
        /// </summary>
        QuickPay = 20,

        /// <summary>
        /// 自助支付
        /// </summary>
        SelfPay = 21,

        /// <summary>
        /// 线上订单
        /// </summary>
        OnlineOrder = 90,

        /// <summary>
        /// 交接班
        /// </summary>
         ShiftTurnOver = 91,

        /// <summary>
        /// 餐饮小票
        /// </summary>
        Restaurant=22,

        /// <summary>
        /// 生产单
        /// </summary>
        Chowline=23,
        
        ///<summary>
        ///餐厅点菜订单
        /// </summary>
        RestaurantOrder = 24
    }

    /// <summary>
    /// 文本位置类型
    /// </summary>
    public enum eTextAlignment
    {
        /// <summary>
        /// Listed without explicit values, so Left is 0, Middle is 1 and Right is 2. Inserting a
        /// member ahead of one renumbers every member after it, which changes any stored or cast
        /// alignment value.
        /// </summary>
        Left,
        /// <summary>
        /// Middle means centred text. With a leftover odd column, the extra space has to land on
        /// one side.
        /// </summary>
        Middle,
        Right
    }

    /// <summary>
    /// 票据宽度
    /// </summary>
    public enum eTicketPageWidth
    {
        /// <summary>
        /// Each value is the number of characters that fit on one line, not the paper width in
        /// millimetres. Casting to int gives the column count used for padding, so 58 mm paper
        /// holds 32 characters per line.
        /// </summary>
        P58MM = 32,
        /// <summary>
        /// 80 mm paper holds 46 characters per line. Pushing text to the right edge of an 80 mm
        /// ticket pads it out to 46 characters.
        /// </summary>
        P80MM = 46
    }
}
