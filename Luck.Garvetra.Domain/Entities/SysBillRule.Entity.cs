namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// Per-merchant bill-number rule: each BillKey keeps its prefix BillStart, the last number
    /// issued in BillMax and the date BillDate that the counter belongs to.
    /// </summary>
    public class SysBillRule: Luck.Common.Core.EntityBase<string>
    {
        /// <summary>
        /// 商户ID
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// 单据类型编号
        /// </summary>
        public int BillKey { get; set; }
        /// <summary>
        /// 前辍
        /// </summary>
        public string BillStart { get; set; }

        /// <summary>
        ///  当前最大单号
        /// </summary>
        public long BillMax { get; set; }

        /// <summary>
        ///  功能主表
        /// </summary>
        public string BillTable { get; set; }
        /// <summary>
        /// 当前日期
        /// </summary>
        public long BillDate { get; set; }
    }
}
