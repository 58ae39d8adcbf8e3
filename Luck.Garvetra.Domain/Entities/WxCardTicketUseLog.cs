using Luck.Common.Core;
using SqlSugar;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 优惠券使用日志
    /// </summary>
    public class WxCardTicketUseLog : EntityBase<string>
    {
        /// <summary>
        /// 优惠券编码
        /// </summary>
        public string CardTicketCode { get; set; }
        /// <summary>
        /// 优惠券表ID
        /// </summary>
        public string CardTicketID { get; set; }
        /// <summary>
        /// 微信优惠券ID
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// 状态（0：未使用 1：已使用）
        /// </summary>
        public int State { get; set; }
        /// <summary>
        /// 有效期开始
        /// </summary>
        public long StartTime { get; set; }
        /// <summary>
        /// 有效期结束
        /// </summary>
        public long EndTime { get; set; }
        /// <summary>
        /// 发放时间
        /// </summary>
        public long SendTime { get; set; }
        /// <summary>
        /// 使用时间
        /// </summary>
        public long UseTime { get; set; }
        /// <summary>
        /// 使用小票单号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// CompID, ShopID, MasterID and MemID are stored on the log row itself, so reports can
        /// filter without joining the coupon row.
        /// </summary>
        public int CompID { get; set; }
        public string ShopID { get; set; }
        public string MasterID { get; set; }
        public string MemID { get; set; }
        /// <summary>
        /// CardName is copied onto the log row and is not kept in sync if the card is later
        /// renamed.
        /// </summary>
        public string CardName { get; set; }
        /// <summary>
        /// Remark is free text with no set format.
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// OpenID identifies the recipient on the messaging platform; it may differ from MemID.
        /// </summary>
        public string OpenID { get; set; }
        public string VolumeID { get; set; }
        public string VolumeName { get; set; }
        /// <summary>
        /// VolumeType is a plain int with no values listed here.
        /// </summary>
        public int VolumeType { get; set; }
        public string CardTicketName { get; set; }
        /// <summary>
        /// ActivityType presumably reuses the codes of WxAutoSendTicketRule.ActivityType (1, 2, 3);
        /// this is not enforced.
        /// </summary>
        public int ActivityType { get; set; }
    }
}
