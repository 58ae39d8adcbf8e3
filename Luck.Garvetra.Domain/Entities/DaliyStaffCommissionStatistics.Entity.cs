namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 用于快速统计业绩的实体类
    /// </summary>
    public class DaliyStaffCommissionStatistics: Luck.Common.Core.EntityBase<string>
    {
        /// <summary>
        /// 商户ID
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        ///统计明细:日期（unix时间戳 为0表示统计期间）
        /// </summary>
        public long StatisticalDate { get; set; }

        /// <summary>
        /// 统计明细:员工ID
        /// </summary>
        public string StaffID { get; set; } 
        

        /// <summary>
        /// 统计明细:金额
        /// </summary>
        public decimal CommissionQuota { get; set; }


        /// <summary>
        /// 统计明细:开卡提成
        /// </summary>
        public decimal OpenCards { get; set; }
    }
}
