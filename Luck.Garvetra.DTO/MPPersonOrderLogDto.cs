using Luck.Server.DTO;
using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 我的订单列表 Output
    /// </summary>
    public class MPPersonOrderLogDto
    {
        /// <summary>
        /// 主键ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 母单号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 订单类型 0常规销售 1换货销售 2退货单(原单) 3临时销售 4续单 5盘亏入库单 6盘盈出库单 7配方入库单 8配方出库单 9批量加工单 11委托代销
        /// </summary>
        public int OrderType { get; set; }

        /// <summary>
        /// 订单状态（订单状态（0待提交 ，1待确认，2已拒绝，3待配送，4配送中，5待自提，6已完成，7已关闭，8已取消，9）已退款 10已取消）
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// 优惠金额（优惠金额=合计金额-营业额（应收金额））
        /// </summary>
        public decimal DiscountMoney { get; set; }

        /// <summary>
        /// 下单时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 订单详情List
        /// </summary>
        public List<MPPersonOrderDetailDto> OrderDetailList { get; set; }

        /// <summary>
        /// 我的团购参团状态 参团状态：无特殊要求：0，拼团中：1拼团失败：2，拼团成功：3
        /// </summary>
        public int GroupState { get; set; }
        /// <summary>
        /// 我的团购参团人数
        /// </summary>
        public int GroupNumber { get; set; }

        /// <summary>
        /// 我的团购配送方式
        /// </summary>
        public int LogisticsWay { get; set; }
    }
    /// <summary>
    /// 订单详情Dot
    /// </summary>
    public class MPPersonOrderDetailDto
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// 商品类型
        /// </summary>
        public int GoodsType { get; set; }

        /// <summary>
        /// 商品编号
        /// </summary>
        public string GoodsCode { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// 主图
        /// </summary>
        public string Images { get; set; }

        /// <summary>
        /// 规格名称
        /// </summary>
        public string SpecsName { get; set; }
        /// <summary>
        /// 实际单价
        /// </summary>
        public decimal DiscountPrice { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Number { get; set; }
        /// <summary>
        /// 优惠后金额
        /// </summary>
        public decimal DiscountAmount { get; set; }
    }
}
