using Luck.Common.Core;
using System.ComponentModel.DataAnnotations.Schema;

namespace Luck.Garvetra.Domain.Entities
{
	/// <summary>
	/// Shipment record for a gift card redemption. Unlike the other gift card tables, its Id is a
	/// string, yet it still carries DatabaseGeneratedOption.None, so the caller always supplies it.
	/// GiftCardWriteoffID is also a string, while the write-off log's Id is a long, so that value
	/// has to be converted as text.
	/// </summary>
	public class MarketingGiftCardExpress
	{
		/// <summary>
		/// 自增
		/// </summary>
		[DatabaseGenerated(DatabaseGeneratedOption.None)]
		public string Id { get; set; }
		/// <summary>
		/// 额外礼品卡id
		/// </summary>
		public string GiftCardID { get; set; }
		/// <summary>
		/// 额外礼品卡核销ID
		/// </summary>
		public string GiftCardWriteoffID { get; set; }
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
