namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 员工提成方案表
    /// </summary>	
    public class StaffCommissionPlan : GarvetraEntityBase
    {
        /// <summary>
        /// 提成模式|每个门店有一个默认的提成规则模式|1.独立提成|2.统一提成3.按开启卡项分类的规则4.按商品类型模式（卡项|项目|商品）
        /// </summary>
        public int ComissionModel { set; get; }
        /// <summary>
        /// 商品ID 用于独立提成模式
        /// </summary>
        public string GoodsID { set; get; }
        /// <summary>
        /// Shop that owns this plan, and each shop has one default ComissionModel. Which key fields
        /// apply depends on the model. GoodsID and StaffClassID are used for independent commission
        /// (1). MemLevelID and GoodsClassID are used for the card-class and goods-type models (3
        /// and 4). For Money, Point and Other, the matching Unit field picks 0 for a percentage or
        /// 1 for a fixed amount. For example, Money 5 with MoneyUnit 0 on a 200 sale gives 10,
        /// while MoneyUnit 1 gives 5. The Assign-prefixed fields repeat the same set for assigned
        /// assistants and tutors. They apply only as AssignComissionType directs: 0 none, 1 the
        /// rule before assignment, 2 the assignee's own rule, 3 separate tutor commission.
        /// </summary>
        public string ShopID { set; get; }
        /// <summary>
        /// 提成分类|如果提成模式设置为独立提成，则用这个字段判断提成的分类
        /// </summary>
        public string StaffClassID { set; get; }
        /// <summary>
        /// 会员等级ID 用于按开启卡项分类的规则/按商品类型模式（卡项|项目|商品）
        /// </summary>
        public string MemLevelID { set; get; }
        /// <summary>
        /// 金额
        /// </summary>
        public decimal Money { set; get; }
        /// <summary>
        /// 积分
        /// </summary>
        public decimal Point { set; get; }
        /// <summary>
        /// 其他
        /// </summary>
        public decimal Other { set; get; }
        /// <summary>
        /// 0消费金额比例|1消费金额固定
        /// </summary>
        public int MoneyUnit { set; get; }
        /// <summary>
        /// 0积分百分比|1积分固定
        /// </summary>
        public int PointUnit { set; get; }
        /// <summary>
        /// 其他|0百分比|1固定
        /// </summary>
        public int OtherUnit { set; get; }
        /// <summary>
        /// 项目提成次数
        /// </summary>
        public decimal Project { set; get; }
        /// <summary>
        /// 项目
        /// </summary>
        public int ProjectUnit { set; get; }
        /// <summary>
        /// 1&quot; 项目提成
        /// </summary>
        public int ComissionType { set; get; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { set; get; }
        /// <summary>
        /// 商品类型ID 用于按开启卡项分类的规则/按商品类型模式（卡项|项目|商品）
        /// </summary>
        public string GoodsClassID { set; get; }
        /// <summary>
        /// 会员助教导师被分配的时候如何提成|0|不提成，1按分配前的规则提成，2按分配后自身提成规则提成(每种助教需要单独的提成规则，可以与顾客提成规则相同)|3 导师单独提成不走员工归属的规则
        /// </summary>
        public int AssignComissionType { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public decimal AssignMoney { set; get; }
        /// <summary>
        /// 积分
        /// </summary>
        public decimal AssignPoint { set; get; }
        /// <summary>
        /// 其他
        /// </summary>
        public decimal AssignOther { set; get; }
        /// <summary>
        /// 0消费金额比例|1消费金额固定
        /// </summary>
        public int AssignMoneyUnit { set; get; }
        /// <summary>
        /// 0积分百分比|1积分固定
        /// </summary>
        public int AssignPointUnit { set; get; }
        /// <summary>
        /// 其他|0百分比|1固定
        /// </summary>
        public int AssignOtherUnit { set; get; }
        /// <summary>
        /// 项目提成次数
        /// </summary>
        public decimal AssignProject { get; set; }
        /// <summary>
        /// 项目次数提成类型|0|增加次数|1|减少次数
        /// </summary>
        public int AssignProjectUnit { get; set; }
        /// <summary>
        /// 1结账|2消费2次
        /// </summary>
        public int ComissionBase { set; get; }
        /// <summary>
        /// 按商品数量提成	
        /// </summary>
        public decimal DeductCosts { get; set; }
        /// <summary>
        ///按商品数量提成，商品数量扣除	
        /// </summary>
        public int DeductCostsUnit { get; set; }
        /// <summary>
        /// 1结账|2消费2次
        /// </summary>
        public int AssignComissionBase { set; get; }
        /// <summary>
        /// 按商品数量提成	
        /// </summary>
        public decimal AssignDeductCosts { set; get; }
        /// <summary>
        ///按商品数量提成，商品数量扣除	
        /// </summary>
        public int AssignDeductCostsUnit { set; get; }
    }
}
