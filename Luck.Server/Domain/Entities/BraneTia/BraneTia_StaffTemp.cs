namespace Luck.Server.Domain.Entities.BraneTia
{
    /// <summary>
    /// A commission template. Each amount has a matching unit string, which is either a percentage
    /// or a fixed value.
    /// </summary>
    public class BraneTia_StaffTemp:BraneTiaEntityBase
    {
        //提成模式编号
        //1、储值2、项目
        //3、积分4、人工
        public byte StaffType { get; set; }
        //模板名称
        public string StaffTempName { get; set; }
        //提成模板
        public string StaffTempInfo { get; set; }
        /// <summary>
        /// Note that StaffType numbers the modes differently from BraneTia_CommissionPlan: here 2
        /// is a project and 3 is points.
        /// </summary>
        public int CompID { get; set; }
        
        //对应门店
        public string ShopID { get; set; }
        //对应会员等级
        public string MemLevelID { get; set; }
        //对应员工等级
        public string StaffClassID { get; set; }
        //对应金额
        public decimal LeftMoney { get; set; }
        //对应现金
        public decimal Cash { get; set; }
        //对应刷卡
        public decimal Card { get; set; }
        //对应积分
        public decimal Point { get; set; }
        //对应金额提成类型
        //%比值,而值
        public string LeftMoneyUnit { get; set; }
        //对应现金提成类型
        //%比值,而值
        public string CashUnit { get; set; }
        //对应刷卡提成类型
        //%比值,而值
        public string CardUnit { get; set; }
        //对应积分提成类型
        //%比值,而值
        public string PointUnit { get; set; }

        //商品分类编码
        public string GoodsClassID { get; set; }
	}
}
