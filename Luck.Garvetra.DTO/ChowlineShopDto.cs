using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Shop details shared by the ticket screen and the order detail view; StartTime and EndTime
    /// are long timestamps.
    /// </summary>
    public class ChowlineShopBaseDto
    {
        /// <summary>
        /// 店名
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// 电话
        /// </summary>
        public string Mobile { get; set; }
        /// <summary>
        /// 地址
        /// </summary>
        public string Address { get; set; }
        /// <summary>
        /// 纬度
        /// </summary>
        public decimal Lat { get; set; }
        /// <summary>
        /// 经度
        /// </summary>
        public decimal Lng { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public long StartTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public long EndTime { get; set; }
    }

    /// <summary>
    /// 店铺取号界面DTO
    /// </summary>
    public class ChowlineShopDto : ChowlineShopBaseDto
    {
        /// <summary>
        /// 最小人数
        /// </summary>
        public int PeopleMin { get; set; }
        /// <summary>
        /// 最大人数
        /// </summary>
        public int PeopleMax { get; set; }
        /// <summary>
        /// 正在取号的订单Id
        /// </summary>
        public string OrderId { get; set; }
        /// <summary>
        /// 明细
        /// </summary>
        public List<ChowlineShopItemDto> Data { get; set; }
    }

    /// <summary>
    /// 店铺取号界面item实体
    /// </summary>
    public class ChowlineShopItemDto
    {
        /// <summary>
        /// 分类名称
        /// </summary>
        public string ClassifyName { get; set; }
        /// <summary>
        /// 分类最小人数
        /// </summary>
        public int PeopleMin { get; set; }
        /// <summary>
        /// 分类最大人数
        /// </summary>
        public int PeopleMax { get; set; }
        /// <summary>
        /// 当前数量
        /// </summary>
        public int Quanity { get; set; }
        /// <summary>
        /// 预计等多长时间 单位:分钟
        /// </summary>
        public int WaitTime { get; set; }
    }

    /// <summary>
    /// 订单详情DTO
    /// </summary>
    public class ChowlineOrderDetailDto : ChowlineShopBaseDto
    {

        /// <summary>
        /// 订单Id
        /// </summary>
        public string OrderId { get; set; }
        /// <summary>
        /// 分类名称
        /// </summary>
        public string ClassifyName { get; set; }
        /// <summary>
        /// 排号
        /// </summary>
        public string ChowlineNo { get; set; }
        /// <summary>
        /// 前面排队数量
        /// </summary>
        public int Quanity { get; set; }
        /// <summary>
        /// 预计等候时间 单位：分钟
        /// </summary>
        public int WaitTime { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// 用餐时间
        /// </summary>
        public long EatTime { get; set; }

        /// <summary>
        /// 出餐时间
        /// </summary>
        public long OutTime { get; set; }

        /// <summary>
        /// 挂号时间
        /// </summary>
        public long CreateTime { get; set; }
    }
}
