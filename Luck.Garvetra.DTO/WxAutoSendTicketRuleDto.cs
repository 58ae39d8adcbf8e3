/*
 * Defines rules for sending coupons automatically: a stored rule, a page row that adds display
 * names, a filter and a status update. WxAutoSendTicketRulePageDto repeats every rule field and
 * adds MasterName, CardVolumeName and ShopName next to their ids.
 */
using Luck.Server.DTO;

namespace Luck.Garvetra.DTO
{
    public class WxAutoSendTicketRuleDto
    {
        public string Id { get; set; }
        public int ActivityType { get; set; }
        public string ActivityName { get; set; }
        public int SendTimeType { get; set; }
        public string MasterID { get; set; }
        public string MemLevelId { get; set; }
        public string CardVolumeID { get; set; }
        public string ShopID { get; set; }
        public int Days { get; set; }
        /// <summary>
        /// AmountMin and AmountMax form a range; nothing here keeps AmountMin at or below
        /// AmountMax.
        /// </summary>
        public decimal AmountMin { get; set; }
        public decimal AmountMax { get; set; }
        public long CreateTime { get; set; }
        public int Status { get; set; }
    }

    public class WxAutoSendTicketRulePageDto
    {
        public string Id { get; set; }
        public int ActivityType { get; set; }
        public string ActivityName { get; set; }
        public int SendTimeType { get; set; }
        public string MasterID { get; set; }
        public string MasterName { get; set; }
        public string MemLevelId { get; set; }
        public string CardVolumeID { get; set; }
        public string CardVolumeName { get; set; }
        public string ShopID { get; set; }
        public string ShopName { get; set; }
        public int Days { get; set; }
        public decimal AmountMin { get; set; }
        public decimal AmountMax { get; set; }
        public long CreateTime { get; set; }
        public int Status { get; set; }
    }

    public class WxAutoSendTicketRuleFilterDto
    {
        /// <summary>
        /// Nullable, so an unset ActivityType or Status can be told apart from 0.
        /// </summary>
        public int? ActivityType { get; set; }
        public string ActivityName { get; set; }
        public int? Status { get; set; }
    }

    /// <summary>
    /// Carries only Id and Status, so a status change sends no other rule fields.
    /// </summary>
    public class WxAutoSendTicketRuleUpdateRulesStatusDto
    {
        public string Id { get; set; }
        public int Status { get; set; }
    }
}
