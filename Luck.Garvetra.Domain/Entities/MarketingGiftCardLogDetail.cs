using Luck.Common.Core;
using System.ComponentModel.DataAnnotations.Schema;

namespace Luck.Garvetra.Domain.Entities
{
	/// <summary>
	/// Per-goods detail of one issued card code. WriteOffQty counts up toward Quanity. IsWriteOff
	/// uses -1 for not redeemed and 1 for redeemed, so 0 is neither. The Id must be assigned by the
	/// caller because the database does not generate it.
	/// </summary>
	public class MarketingGiftCardLogDetail
	{
		/// <summary>
		/// 自增
		/// </summary>
		[DatabaseGenerated(DatabaseGeneratedOption.None)]
		public long Id { get; set; }
		/// <summary>
		/// 额外礼品卡id
		/// </summary>
		public string GiftCardID { get; set; }
		/// <summary>
		/// 额外礼品卡消费ID
		/// </summary>
		public string GiftCardLogID { get; set; }
		/// <summary>
		/// 额外礼品卡编码
		/// </summary>
		public string GiftCardCode { get; set; }
		/// <summary>
		/// 额外礼品卡商品ID
		/// </summary>
		public string GoodsID { get; set; }
		/// <summary>
		/// 额外礼品卡商品名称
		/// </summary>
		public string GoodsName { get; set; }
		/// <summary>
		/// 额外礼品卡商品代码
		/// </summary>
		public string GoodsCode { get; set; }
		/// <summary>
		/// 额外礼品卡商品类型  详情标识【1商品3油品4水果】【1支付宝提货券的id：20200107-500323-id-305323】【2会员卡的id：20200107-500311-id-153101】
		/// </summary>
		public int GoodsType { get; set; }
		/// <summary>
		/// 数量
		/// </summary>
		public decimal Quanity { get; set; }
		/// <summary>
		/// 核销数量
		/// </summary>
		public decimal WriteOffQty { get; set; }
		/// <summary>
		/// 消费状态  -1未核销  1已核销
		/// </summary>
		public int IsWriteOff { get; set; }
		/// <summary>
		/// 公司主键
		/// </summary>
		public int CompID { get; set; }

	}
}
