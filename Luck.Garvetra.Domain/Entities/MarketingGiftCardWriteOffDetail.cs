using Luck.Common.Core;
using System.ComponentModel.DataAnnotations.Schema;

namespace Luck.Garvetra.Domain.Entities
{
	/// <summary>
	/// Goods line of one redemption, linked to MarketingGiftCardWriteOffLog by its long Id. This Id
	/// is not database generated and must be assigned before insert.
	/// </summary>
	public class MarketingGiftCardWriteOffDetail
	{
		/// <summary>
		/// 自增
		/// </summary>
		[DatabaseGenerated(DatabaseGeneratedOption.None)]
		public long Id { get; set; }
		/// <summary>
		/// 额外礼品卡核销ID
		/// </summary>
		public long GiftCardWriteOffLogID { get; set; }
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
		/// 公司主键
		/// </summary>
		public int CompID { get; set; }
	}
}
