using Luck.Common.Core;
using System.ComponentModel.DataAnnotations.Schema;

namespace Luck.Garvetra.Domain.Entities
{
	/// <summary>
	/// Goods line contained in a gift card, keyed by GiftCardID. Quanity is a decimal, so
	/// fractional amounts such as fuel volumes fit. Its Id is not database generated and must be
	/// assigned before insert. IsDelete marks the row as deleted instead of removing it.
	/// </summary>
	public class MarketingGiftCardGift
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
		/// 商品ID
		/// </summary>
		public string GoodsID { get; set; }
		/// <summary>
		/// 商品名称
		/// </summary>
		public string GoodsName { get; set; }
		/// <summary>
		/// 商品代码
		/// </summary>
		public string GoodsCode { get; set; }
		/// <summary>
		/// 商品类型
		/// </summary>
		public int GoodsType { get; set; }
		/// <summary>
		/// 数量
		/// </summary>
		public decimal Quanity { get; set; }
		/// <summary>
		/// 数据状态
		/// </summary>
		public int IsDelete { get; set; }
		/// <summary>
		/// 公司主键
		/// </summary>
		public int CompID { get; set; }

	}
}
