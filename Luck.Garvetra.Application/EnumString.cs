namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Column values of coupons, sent coupons and order lines under the names the oil checkout
    /// reads them by.
    /// </summary>
    public static class EnumString
    {
        /// <summary>Category of a coupon: 2 discount, 6 the oils stored-value coupon (ConponCategoryEnum.油品优惠券,
        /// the category GetMyOilsConpon lists and the oil order's save deducts from like a cash coupon).</summary>
        public enum EnumConponCategory
        {
            电子折扣券 = 2,
            储值卡 = 6
        }

        /// <summary>State of a sent coupon: 1 written off, 3 frozen by an order being paid.</summary>
        public enum EnumConponSendLogState
        {
            核销 = 1,
            冻结 = 3
        }

        /// <summary>GoodsType of an order line that sells a stored-value card.</summary>
        public enum EnumGoodsType
        {
            储值卡 = 7
        }

        /// <summary>IsDelete: 1 deleted.</summary>
        public enum EnumIsDeleted
        {
            已删除 = 1
        }

        /// <summary>IsLimitUse of a coupon: 1 limited to members.</summary>
        public enum EnumIsLimitUse
        {
            可用 = 1
        }

        /// <summary>LimitDateTimeWay of a coupon: 1 any time, 2 given dates, 3 given hours.</summary>
        public enum EnumLimitDateTimeWay
        {
            指定日期 = 2
        }

        /// <summary>LimitGoodsWay of a coupon: 1 all goods, 2 given goods only, 3 all but the given goods.</summary>
        public enum EnumLimitGoodsWay
        {
            全部商品 = 1,
            指定商品 = 2,
            指定商品不允许使用 = 3
        }

        /// <summary>LimitShopWay of a coupon: 1 all shops, 2 given shops only, 3 all but the given shops.</summary>
        public enum EnumLimitShopWay
        {
            指定门店使用 = 2,
            指定门店不能使用 = 3
        }

        /// <summary>UseType of a coupon: 2 it may be spent in part.</summary>
        public enum EnumUseType
        {
            部分消费 = 2
        }
    }
}
