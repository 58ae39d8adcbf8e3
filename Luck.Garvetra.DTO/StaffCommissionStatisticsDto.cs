namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 员工提成统计返回
    /// </summary>
    public class StaffCommissionStatisticsDto
    {
        /// <summary>
        /// 员工姓名
        /// </summary>
        public string StaffName { get; set; }
        /// <summary>
        /// 所属门店
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// 员工等级
        /// </summary>
        public string ClassName { get; set; }
        /// <summary>
        /// 提成类型(1:时间提成,0:轮排提成,2:指定提成)
        /// </summary>
        public int AssignType { get; set; }
        /// <summary>
        /// 提成金额
        /// </summary>
        public decimal SumCommission { get; set; }
        /// <summary>
        /// 笔数
        /// </summary>
        public int CommissionCount { get; set; }
        /// <summary>
        /// 商品总金额
        /// </summary>
        public decimal GoodsTotalMoney { get; set; }
        /// <summary>
        /// 时间轮排总金额
        /// </summary>
        public decimal TimeTotalMoney { get; set; }
        /// <summary>
        /// 员工id
        /// </summary>
        public string StaffID { get; set; }
    }
    /// <summary>
    /// 员工提成统计查询参数
    /// </summary>
    public class StaffCommissionDto
    {
        /// <summary>
        /// 员工id
        /// </summary>
        public string StaffID { get; set; }
    }

    /// <summary>
    /// 导出员工提成报表
    /// </summary>
    public class CommissionStatisticsDto
    {
        /// <summary>
        /// 员工ID
        /// </summary>
        [Luck.Common.Core.Ignore]
        public string StaffID { get; set; }

        /// <summary>
        /// 员工姓名
        /// </summary>
        [System.ComponentModel.Description("员工姓名")]
        public string StaffName { get; set; }

        /// <summary>
        /// 所属分类
        /// </summary>
        [System.ComponentModel.Description("所属部门")]
        public string ClassName { get; set; }

        /// <summary>
        /// 所属门店
        /// </summary>
        [System.ComponentModel.Description("所属门店")]
        public string ShopName { get; set; }

        /// <summary>
        /// 指定提成笔数
        /// </summary>
        [System.ComponentModel.Description("指定")]
        public int SpotCommissionCount { get; set; }

        /// <summary>
        /// 轮排提成笔数
        /// </summary>
        [System.ComponentModel.Description("轮排")]
        public int RoundCommissionCount { get; set; }

        /// <summary>
        /// 合计提成笔数
        /// </summary>
        [System.ComponentModel.Description("合计")]
        public int SumCommissionCount { get; set; }

        /// <summary>
        /// 指定商品总金额
        /// </summary>
        [System.ComponentModel.Description("指定")]
        public string SpotTotalMoney { get; set; }

        /// <summary>
        /// 轮排商品总金额
        /// </summary>
        [System.ComponentModel.Description("轮排")]
        public string RoundTotalMoney { get; set; }

        /// <summary>
        /// 总计商品总金额
        /// </summary>
        [System.ComponentModel.Description("合计")]
        public string SumTotalMoney { get; set; }

        /// <summary>
        /// 指定提成金额
        /// </summary>
        [System.ComponentModel.Description("指定")]
        public string SpotSumCommission { get; set; }

        /// <summary>
        /// 轮排提成金额
        /// </summary>
        [System.ComponentModel.Description("轮排")]
        public string RoundSumCommission { get; set; }

        /// <summary>
        /// 合计提成金额
        /// </summary>
        [System.ComponentModel.Description("合计")]
        public string SumCommission { get; set; }
    }

    /// <summary>
    /// 员工提成报表明细
    /// </summary>
    public class StaffDetailDto
    {
        /// <summary>
        /// 员工ID
        /// </summary>
        [Luck.Common.Core.Ignore]
        public string StaffID { get; set; }

        /// <summary>
        /// 员工姓名
        /// </summary>
        [System.ComponentModel.Description("员工姓名")]
        public string StaffName { get; set; }

        /// <summary>
        /// 提成金额
        /// </summary>
        [System.ComponentModel.Description("提成金额")]
        public string SumCommission { get; set; }

        /// <summary>
        /// 提成商品
        /// </summary>
        [System.ComponentModel.Description("提成商品")]
        public string GoodsName { get; set; }

        /// <summary>
        /// 订单号
        /// </summary>
        [System.ComponentModel.Description("订单号")]
        public string OrderCode { get; set; }

        /// <summary>
        /// 提成类型
        /// </summary>
        [System.ComponentModel.Description("提成类型")]
        public string AssignType { get; set; }

        /// <summary>
        /// 订单金额
        /// </summary>
        [System.ComponentModel.Description("订单金额")]
        public string TotalMoney { get; set; }

        /// <summary>
        /// 提成时间
        /// </summary>
        [System.ComponentModel.Description("提成时间")]
        public string CreateTime { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [System.ComponentModel.Description("备注")]
        public string Remark { get; set; }
    }

    /// <summary>
    /// 员工详情
    /// </summary>
    public class NewStaffCommissionStatisticsDto
    {
        /// <summary>
        /// Flat per-record staff commission row; callers group these by StaffID and AssignType to
        /// build summary and export rows.
        /// </summary>
        public string StaffID { get; set; }
        public string StaffName { get; set; }
        public string ShopName { get; set; }
        public string ClassName { get; set; }
        /// <summary>
        /// Same coding as StaffCommissionStatisticsDto: 0 round-robin, 1 time based, 2 assigned.
        /// </summary>
        public int AssignType { get; set; }
        /// <summary>
        /// Summing this over a staff member's rows gives the total commission; the split by
        /// AssignType gives the assigned and round-robin columns of the export.
        /// </summary>
        public decimal SumCommission { get; set; }
        /// <summary>
        /// Goods amount used for goods commissions; time based rows carry their amount in
        /// TimeTotalMoney instead.
        /// </summary>
        public decimal GoodsTotalMoney { get; set; }
        /// <summary>
        /// Amount for time based round-robin commission, kept apart from GoodsTotalMoney so the two
        /// are not counted twice.
        /// </summary>
        public decimal TimeTotalMoney { get; set; }

        /// <summary>
        /// Number of commission records this row stands for; lower-case name kept as it stands
        /// because serialized names follow the property name.
        /// </summary>
        public int count { get; set; }

        /// <summary>
        /// Order the commission came from; with GoodsID it identifies one commissioned line.
        /// </summary>
        public string OrderCode { get; set; }

        /// <summary>
        /// Goods the commission was earned on.
        /// </summary>
        public string GoodsID { get; set; }
    }
}
