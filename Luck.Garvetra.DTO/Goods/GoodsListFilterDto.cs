using System;

namespace Luck.Garvetra.DTO.Goods
{
    /// <summary>
    /// 商品列表过滤Dto
    /// </summary>
    public class GoodsListFilterDto
    {
        /// <summary>
        /// 会员卡号
        /// </summary>
        public string MemID { get; set; }

        /// <summary>
        /// 搜索关键字
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// 商品类型
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 分类ID
        /// </summary>
        public string ClassID { get; set; }

        /// <summary>
        /// 排序字段(Sales-销量，PriceAscending-价格 升序，PriceDescending-价格 降序)
        /// </summary>
        public string SortFiled { get; set; }
    }

    /// <summary>
    /// 充次商品过滤Dto
    /// </summary>
    public class RechargeCountFilterDto
    {

        /// <summary>
        /// 搜索关键字
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// 分类ID
        /// </summary>
        public string ClassID { get; set; }

        /// <summary>
        /// 是否算入套餐(1-算入套餐，0-不算入套餐)
        /// </summary>
        public string IsCombo { get; set; }

        /// <summary>
        /// 商品类型(0-实物商品,1-卡项商品2-优惠券3-服务类型
        /// 4-计时类型5-储值类型6-计次类型7称重类型8-流量类型9-长期卡，10-卡项计时
        /// )
        /// </summary>
        public string Type { get; set; }
    }

    /// <summary>
    /// 礼品列表过滤Dto
    /// </summary>
    public class GiftListFilterDto
    {

        /// <summary>
        /// 搜索关键字
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// 分类ID
        /// </summary>
        public string ClassID { get; set; }

        /// <summary>
        /// 商品类型(0-实物商品,1-卡项商品2-优惠券3-服务类型
        /// 4-计时类型5-储值类型6-计次类型7称重类型8-流量类型9-长期卡，10-卡项计时
        /// )
        /// </summary>
        public string Type { get; set; }
    }
}
