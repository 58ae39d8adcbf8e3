using Luck.Common.Core;
using System.ComponentModel.DataAnnotations.Schema;

namespace Luck.Garvetra.Domain.Entities
{
	/// <summary>
	/// One issued gift card code, with its delivery and redemption details. DeliveryTime and
	/// WriteOffTime are nullable, so null means the step has not happened. That differs from
	/// MarketingGiftCardWriteOffLog, where the same times are non-nullable longs. GiftNo (int) and
	/// GiftNoNew (string) both hold a batch number. GiftCardName is NotMapped and must be filled
	/// after loading.
	/// </summary>
	public class MarketingGiftcardLog : GarvetraModifyEntityBase
	{
		/// <summary>
		/// 礼品卡ID
		/// </summary>
		public string GiftCardID { get; set; }
		/// <summary>
		/// 礼品卡编码
		/// </summary>
		public string GiftCardCode { get; set; }
		/// <summary>
		/// 礼品卡状态【物流礼品卡：-3已领完-2已发出-1流转中】【普通礼品卡：-3已领完-2未激活 -1已激活】【次卡礼品卡：-3已领完-1流转中】
		/// </summary>
		public int GiftCardState { get; set; }
		/// <summary>
		/// 物流礼品卡收件人姓名
		/// </summary>
		public string ConsigneeName { get; set; }
		/// <summary>
		/// 物流礼品卡收件人电话
		/// </summary>
		public string ConsigneeMobile { get; set; }
		/// <summary>
		/// 物流礼品卡收件人所在省
		/// </summary>
		public string Province { get; set; }
		/// <summary>
		/// 物流礼品卡收件人所在市
		/// </summary>
		public string City { get; set; }
		/// <summary>
		/// 物流礼品卡收件人所在地区
		/// </summary>
		public string Area { get; set; }
		/// <summary>
		/// 物流礼品卡收件人详细地址
		/// </summary>
		public string ConsigneeAddress { get; set; }
		/// <summary>
		/// 备注
		/// </summary>
		public string Remark { get; set; }
		/// <summary>
		/// 物流发出时间
		/// </summary>
		public long? DeliveryTime { get; set; }
		/// <summary>
		/// 物流发出人
		/// </summary>
		public string DeliveryUid { get; set; }
		/// <summary>
		/// 物流单号
		/// </summary>
		public string ExpressNo { get; set; }
		/// <summary>
		/// 物流公司名称
		/// </summary>
		public string ExpressName { get; set; }
		/// <summary>
		/// 物流公司编码
		/// </summary>
		public string ExpressCode { get; set; }
		/// <summary>
		/// 核销会员卡
		/// </summary>
		public string WriteOffMemID { get; set; }
		/// <summary>
		/// 核销时间
		/// </summary>
		public long? WriteOffTime { get; set; }
		/// <summary>
		/// 批号
		/// </summary>
		public int GiftNo { get; set; }
		/// <summary>
		/// 批号(新)
		/// </summary>
		public string GiftNoNew { get; set; }
		/// <summary>
		/// 可领门店IDs
		/// </summary>
		public string ShopIds { get; set; }
		/// <summary>
		/// 可领商品IDs
		/// </summary>
		public string GoodsIds { get; set; }

		/// <summary>
		/// 礼品卡名称
		/// </summary>
		[NotMapped]
		public string GiftCardName { get; set; }
	}
}
