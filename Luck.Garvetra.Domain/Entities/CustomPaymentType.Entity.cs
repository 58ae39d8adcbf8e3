/*
 * One shop-defined payment method. It takes creation and tenant fields from
 * GarvetraCreateEntityBase and declares its own soft-delete fields, so, unlike GarvetraEntityBase
 * subclasses, it carries no modify audit.
 */
namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 门店独立管理的收银方式（如储值卡、次卡、代金券等）
    /// </summary>
    public class CustomPaymentType : GarvetraCreateEntityBase, Luck.Common.Core.IDeleteAudited, Luck.Common.Core.IHasDeleteTime, Luck.Common.Core.ISoftDelete
    {
        /// <summary>
        /// 收银方式标识，如 CARDBALANCE、CARD、COUPON
        /// </summary>
        public string PaymentCode { get; set; }
        /// <summary>
        /// 前端显示名称
        /// </summary>
        public string PaymentName { get; set; }
        /// <summary>
        /// 图标路径
        /// </summary>
        public string Icon { get; set; }
        public int Sort { get; set; }
        /// <summary>
        /// Soft-delete flag for ISoftDelete; DeleteTime and DeleteUid record when and by whom.
        /// </summary>
        public int IsDelete { get; set; }
        public long? DeleteTime { get; set; }
        public string DeleteUid { get; set; }
    }
}
