namespace Luck.Server.Domain.Entities.BraneTia
{
    /// <summary>
    /// One row per activity applied to a member. ActType decides whether Value1 and Value2 are read
    /// as money, points or a multiplier.
    /// </summary>
    public class BraneTia_ActivityLog : BraneTiaEntityBase
    {
        /// <summary>
        /// 活动单号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 会员编号
        /// </summary>
        public string MemID { get; set; }

        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardID { get; set; }

        /// <summary>
        /// 会员姓名
        /// </summary>
        public string CardName { get; set; }

        /// <summary>
        /// 活动名称
        /// </summary>
        public string ActName { get; set; }

        /// <summary>
        /// 活动类型 BraneTia_ActivityType
        /// </summary>
        public byte ActType { get; set; }

        /// <summary>
        /// 可以为金额，积分，倍数
        /// </summary>
        public decimal Value1 { get; set; }

        /// <summary>
        /// 可以为金额，积分，倍数
        /// </summary>
        public decimal Value2 { get; set; }

        /// <summary>
        /// 活动创建时间
        /// </summary>
        public long CreateTime { get; set; }
        public int CompID { get; set; }
        public string ShopID { get; set; }
        public string MasterID { get; set; }
    }

    /// <summary>
    /// Carries the two activity values. A nonzero IsDouble marks a multiplier rule rather than a
    /// fixed amount.
    /// </summary>
    public class ActivityValueData
    {
        public decimal value1 { get; set; }
        public decimal value2 { get; set; }
        public int IsDouble { get; set; }
    }
}
