/*
 * Stores a shop's own rules for spending gifted balance, using the same field names as
 * SysConsumeConfig. SysConsumeConfig is keyed only by CompID, while this row also carries ShopID.
 */
namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 赠送余额配置表（门店自定义配置）
    /// </summary>
    public class SysGiveAccountConfig
    {
        /// <summary>
        /// No base class, so the key, audit and tenant fields are all declared here.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 首次发放可使用比例
        /// </summary>
        public int FirstUseAccount { get; set; }

        /// <summary>
        /// 可使用比例
        /// </summary>
        public decimal GiveAccountUseRatio { get; set; }

        /// <summary>
        /// 每次最大使用金额
        /// </summary>
        public decimal GiveAccountUseMoney { get; set; }

        public string CreateUid { get; set; }

        public long CreateTime { get; set; }

        public long? ModifyTime { get; set; }

        public string ModifyUid { get; set; }

        public string ShopID { get; set; }

        public int CompID { get; set; }
    }
}
