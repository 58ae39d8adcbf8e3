namespace Luck.Server.Domain.Entities.BraneTia
{
    /// <summary>
    /// 提成方案
    /// </summary>
    public class BraneTia_CommissionPlan : BraneTiaEntityBase
    {
        /// <summary>
        ///提成模式：1、储值；2、积分；3、项目；4、人工
        /// </summary>
        public byte ComissionModel { get; set; }

        /// <summary>
        /// 商品编号
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// 门店编号
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 员工等级编号
        /// </summary>
        public string StaffClassID { get; set; }

        /// <summary>
        ///目标会员等级编号
        /// </summary>
        public string MemLevelID { get; set; }

        /// <summary>
        /// 提成金额
        /// </summary>
        public decimal Money { get; set; }

        /// <summary>
        /// 金额单位：1、而提成；2、%提成
        /// </summary>
        public byte MoneyUnit { get; set; }

        /// <summary>
        /// 提成积分
        /// </summary>
        public decimal Point { get; set; }

        /// <summary>
        /// 积分单位：1、而提成；2、%提成
        /// </summary>
        public byte PointUnit { get; set; }

        /// <summary>
        /// 提成
        /// </summary>
        public decimal Other { get; set; }

        /// <summary>
        /// 提成单位：1、而提成；2、%提成
        /// </summary>
        public byte OtherUnit { get; set; }

        /// <summary>
        /// 提成
        /// </summary>
        public decimal Project { get; set; }

        /// <summary>
        /// 项目单位：1、而提成；2、%提成
        /// </summary>
        public byte ProjectUnit { get; set; }

        /// <summary>
        ///提成类型：1、消费提成；2、退货提成
        /// </summary>
        public byte ComissionType { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// A plan is looked up by company, shop, goods or goods class, staff class and member
        /// level. Each amount field has its own unit byte, where 1 means a fixed amount and 2 means
        /// a percentage.
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 商品分类编号
        /// </summary>
        public string GoodsClassID { get; set; }

    }
}
