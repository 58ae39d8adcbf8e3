namespace Luck.Server.Domain.Entities.BraneTia
{
    /// <summary>
    /// One row per change to a shop's SMS allowance. Per its own comment, ChangeNum holds the
    /// resulting total, not only the delta: 20 remaining plus 50 added is stored as 70.
    /// </summary>
    public class BraneTia_ShopSMSLog : BraneTiaEntityBase
    {
        /// <summary>
        /// 门店编号
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }

        /// <summary>
        /// 操作类型  1充值  2 冻结
        /// </summary>
        public byte OptionType { get; set; }

        /// <summary>
        /// 变化数量【原剩余天数/次数+本次操作数量】
        /// </summary>
        public int ChangeNum { get; set; }

        /// <summary>
        /// 门店操作备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 操作时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// Scopes the log to one company. ShopID identifies the shop within it.
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 操作员ID
        /// </summary>
        public string MasterID { get; set; }
    }
}
