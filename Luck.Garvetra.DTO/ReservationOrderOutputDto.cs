using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    ///验证出库返回DTO
    /// </summary>
    public class ReservationOrderOutputDto
    {
        /// <summary>
        ///会员信息
        /// </summary>
        public DaughterCardMemberQuickDto MemberInfo { get; set; }

        /// <summary>
        ///预约单明细
        /// </summary>
        public List<ReservationOrderDetailOutputDto> Details { get; set; }

        /// <summary>
        /// 开单员工
        /// </summary>
        public string StaffID { get; set; }
    }

    /// <summary>
    ///预约单明细返回DTO
    /// </summary>
    public class ReservationOrderDetailOutputDto
    {

        /// <summary>
        ///物料单位Id
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        ///商品类型（0-交易项目；1-产品；2-套餐；3-油品）
        /// </summary>
        public int GoodsType { get; set; }

        /// <summary>
        ///商品编号
        /// </summary>
        public string GoodsCode { get; set; }

        /// <summary>
        ///商品名称
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        ///单价
        /// </summary>
        public decimal UnitPrice { get; set; }

        /// <summary>
        ///是否允许积分
        /// </summary>
        public int IsPoint { get; set; }

        /// <summary>
        ///积分百分比
        /// </summary>
        public decimal PointPercent { get; set; }

        /// <summary>
        ///最低折扣百分比
        /// </summary>
        public decimal MinDiscount { get; set; }

        /// <summary>
        ///是否允许打折
        /// </summary>
        public int IsDiscount { get; set; }

        /// <summary>
        ///特价
        /// </summary>
        public decimal Specials { get; set; }

        /// <summary>
        ///是否允许称重
        /// </summary>
        public int IsWeighable { get; set; }

        /// <summary>
        ///计量单位（数据源从库存提供）
        /// </summary>
        public string MeasureUnit { get; set; }

        /// <summary>
        ///商品图片
        /// </summary>
        public string Images { get; set; }

        /// <summary>
        ///分类Id
        /// </summary>
        public string GoodsClass { get; set; }

        /// <summary>
        ///可销售数量（库存数量）
        /// </summary>
        public decimal StockNum { get; set; }

        /// <summary>
        ///数量
        /// </summary>
        public decimal Number { get; set; }
    }
}
