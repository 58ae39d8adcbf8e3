namespace Luck.Garvetra.Data.Enums.Server
{
    /// <summary>
    /// Member names repeat the card_type strings that the comments tie to the cards/create
    /// interface. Where a name is sent as text, renaming or recasing it changes the value sent.
    /// Implicit numbering starts at GENERAL_COUPON = 0, so reordering members changes any stored
    /// number.
    /// </summary>
    public enum CardType
    {
        /// <summary>
        /// 通用优惠券，卡类型,可用于cards/create接口中的card_type字段
        /// </summary>
        GENERAL_COUPON,

        /// <summary>
        /// 团购券类型,可用于cards/create接口中的card_type字段
        /// </summary>
        GROUPON,

        /// <summary>
        /// 折扣券类型,可用于cards/create接口中的card_type字段
        /// </summary>
        DISCOUNT,

        /// <summary>
        /// 礼品券类型,可用于cards/create接口中的card_type字段
        /// </summary>
        GIFT,

        /// <summary>
        /// 代金券类型,可用于cards/create接口中的card_type字段
        /// </summary>
        CASH,

        /// <summary>
        /// 会员卡类型,积分,余额都不能动
        /// </summary>
        MEMBER_CARD,

        /// <summary>
        /// 景点门票类型,可用于cards/create接口中的card_type字段
        /// </summary>
        SCENIC_TICKET,

        /// <summary>
        /// 电影票类型,可用于cards/create接口中的card_type字段
        /// </summary>
        MOVIE_TICKET,
        
        /// <summary>
        /// 飞机票/火车票类型(第三方开发者开放),可用于cards/create接口中的card_type字段
        /// </summary>
        BOARDING_PASS,

        /// <summary>
        /// 红包类型(p2p),可用于cards/create接口中的card_type字段
        /// </summary>
        LUCKY_MONEY,

        /// <summary>
        /// 会议门票类型(第三方开发者开放),可用于cards/create接口中的card_type字段
        /// </summary>
        MEETING_TICKET
    }
}
