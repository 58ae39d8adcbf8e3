using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 开单订单输出DTO
    /// </summary>
    public class OpenOrderOutputDto
    {
        /// <summary>
        /// 订单编号
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 流水号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 订单类型
        /// </summary>
        public int OrderType { get; set; }

        /// <summary>
        /// 手牌号
        /// </summary>
        public string HandCode { get; set; }

        /// <summary>
        /// 开单日期
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }

        /// <summary>
        /// 会员卡名称
        /// </summary>
        public string CardName { get; set; }

        /// <summary>
        /// 使用时间
        /// </summary>
        public string UseTime { get; set; }
        /// <summary>
        /// 开单员名称
        /// </summary>
        public string StaffName { get; set; }
        /// <summary>
        /// 员工类别
        /// </summary>
        public List<OrderCommissionOutputDto> comList { get; set; }
        /// <summary>
        /// 订单项
        /// </summary>
        public List<OrderDetailOutputDto> detailList { get; set; }
        /// <summary>
        /// 是否预收定金标识
        /// </summary>
        public bool IsAdvanceCharge { get; set; }
    }
    /// <summary>
    /// 开单订单输出DTO
    /// </summary>
    public class OrderCommissionOutputDto
    {
        /// <summary>
        /// Id主键
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 员工姓名
        /// </summary>
        public string StaffName { get; set; }

        /// <summary>
        /// 分配类型:0-员工卡;1-体验卡;2-贵宾卡
        /// </summary>
        public int AssignType { get; set; }

    }
    /// <summary>
    /// 订单打印backstage
    /// </summary>
    public class OrderDetailOutputDto
    {
        /// <summary>
        /// Id主键
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 产品名称
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 商品类型
        /// </summary>
        public int GoodsType { get; set; }
    }
}
