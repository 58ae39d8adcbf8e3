using Luck.Common.Core;
using System.ComponentModel.DataAnnotations.Schema;

namespace Luck.Garvetra.Domain.Entities
{
	/// <summary>
	/// Redemption record of a gift card, with shipping details. GiftCardState codes depend on
	/// GiftCardType. The referral red-envelope type uses positive codes 1 and 2, while the other
	/// types use negative codes. GiftCardAmount holds either the stored balance or the red-envelope
	/// amount. Times here are non-nullable, so 0 stands in for "not yet". The Id is not database
	/// generated.
	/// </summary>
	public class MarketingGiftCardWriteOffLog
	{
		/// <summary>
		/// 自增
		/// </summary>
		[DatabaseGenerated(DatabaseGeneratedOption.None)]
		public long Id { get; set; }
		/// <summary>
		/// 礼品卡ID
		/// </summary>
		public string GiftCardID { get; set; }
		/// <summary>
		/// 额外礼品卡类型 1储值类 2次卡 3代金卡 4兑换券 5推荐红包
		/// </summary>
		public int GiftCardType { get; set; }
		/// <summary>
		/// 储值类的余额，或者是红包事件的红包金额
		/// </summary>
		public decimal GiftCardAmount { get; set; }
		/// <summary>
		/// 额外礼品卡消费ID
		/// </summary>
		public string GiftCardLogID { get; set; }
		/// <summary>
		/// 额外礼品卡编码
		/// </summary>
		public string GiftCardCode { get; set; }
		/// <summary>
		/// 礼品卡状态【物流礼品卡：-3已领完-2已发出-1流转中】【普通礼品卡：-3已领完-2未激活 -1已激活】【次卡礼品卡：-3已领完-2已使用 -1待使用】【推荐红包事件红包状态 1已领取 2已领完】
		/// </summary>
		public int GiftCardState { get; set; }
		/// <summary>
		/// 物流类型 【1同城2快递】
		/// </summary>
		public int LogisticsType { get; set; }
		/// <summary>
		/// 物流收件人姓名
		/// </summary>
		public string ConsigneeName { get; set; }
		/// <summary>
		/// 物流收件人电话
		/// </summary>
		public string ConsigneeMobile { get; set; }
		/// <summary>
		/// 物流收件人所在省
		/// </summary>
		public string Province { get; set; }
		/// <summary>
		/// 物流收件人所在市
		/// </summary>
		public string City { get; set; }
		/// <summary>
		/// 物流收件人所在地区
		/// </summary>
		public string Area { get; set; }
		/// <summary>
		/// 物流收件市区编码
		/// </summary>
		public string AreaCode { get; set; }
		/// <summary>
		/// 物流收件详细地址
		/// </summary>
		public string ConsigneeAddress { get; set; }
		/// <summary>
		/// 物流费金额
		/// </summary>
		public decimal Freight { get; set; }
		/// <summary>
		/// 备注
		/// </summary>
		public string Remark { get; set; }
		/// <summary>
		/// 配送时间
		/// </summary>
		public long DeliveryTime { get; set; }
		/// <summary>
		/// 配送人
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
		public long WriteOffTime { get; set; }
		/// <summary>
		/// 操作人
		/// </summary>
		public string CreateUid { get; set; }
		/// <summary>
		/// 操作时间
		/// </summary>
		public long CreateTime { get; set; }
		/// <summary>
		/// 门店ID
		/// </summary>
		public string ShopID { get; set; }
		/// <summary>
		/// 公司主键
		/// </summary>
		public int CompID { get; set; }
	}
}
