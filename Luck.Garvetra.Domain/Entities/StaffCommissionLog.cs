namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 提成记录表
    /// </summary>	
    public class StaffCommissionLog : GarvetraCreateEntityBase
    {
        /// <summary>
        /// 员工ID
        /// </summary>
        public string StaffID { set; get; }
        /// <summary>
        /// 提成方案的分类ID
        /// </summary>
        public string ClassID { set; get; }
        /// <summary>
        /// 0|会员助教|1|顾客|2|导师
        /// </summary>
        public int StaffType { set; get; }
        /// <summary>
        /// 订单编号
        /// </summary>
        public string OrderCode { set; get; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { set; get; }
        /// <summary>
        /// Shop the commission was earned in. Money, Point, Other and Project hold the amounts
        /// produced by the plan rule for this order line. ClassID and LevelID record which plan
        /// classification and member level applied. AssignType tells whether a staff assignment or
        /// the cashier produced the entry, so totals can be split by source.
        /// </summary>
        public string ShopID { set; get; }
        /// <summary>
        /// 积分
        /// </summary>
        public decimal Point { set; get; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { set; get; }
        /// <summary>
        /// 会员等级ID
        /// </summary>
        public string LevelID { set; get; }
        /// <summary>
        /// 金钱
        /// </summary>
        public decimal Money { set; get; }
        /// <summary>
        /// 其他
        /// </summary>
        public decimal Other { set; get; }
        /// <summary>
        /// 项目提成次数
        /// </summary>
        public decimal Project { set; get; }
        /// <summary>
        /// 商品规格ID
        /// </summary>
        public string SpecsId { set; get; }
        /// <summary>
        /// 订单归属类型|0|助教操作|1|收银操作
        /// </summary>
        public int AssignType { set; get; }
        /// <summary>
        /// 订单详细ID
        /// </summary>
        public string OrderDetailID { set; get; }
        /// <summary>
        /// 1结账|2消费2次
        /// </summary>
        public int ComissionBase { get; set; }
        /// <summary>
        /// 按商品数量提成	
        /// </summary>
        public decimal DeductCosts { get; set; }
        /// <summary>
        /// 按商品数量提成，商品数量扣除		
        /// </summary>
        public int DeductCostsUnit { get; set; }
        /// <summary>
        /// 完成交易次数 (trades the record counts for the staff)
        /// </summary>
        public int TradeCount { get; set; }
    }
}
