using System.ComponentModel.DataAnnotations;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 短信余量变化记录
    /// </summary>	
    public class ShopSmsChangeLog : GarvetraCreateEntityBase
    {
        /// <summary>
        /// Shop whose SMS balance changed.
        /// </summary>
        public string ShopID { set; get; }
        /// <summary>
        /// The shop name is stored next to the id, so the log row reads without a join.
        /// </summary>
        public string ShopName { set; get; }
        /// <summary>
        /// 操作类型
        /// </summary>
        public int OptionType { set; get; }
        /// <summary>
        /// 操作前数量
        /// </summary>
        public int StartSMS { set; get; }
        /// <summary>
        /// 变化数量
        /// </summary>
        public int ChangeNum { set; get; }
        /// <summary>
        /// 操作后数量
        /// </summary>
        public int EndSMS { set; get; }
        /// <summary>
        /// 操作备注
        /// </summary>
        public string Remark { set; get; }
    }
}
