using System.ComponentModel;

namespace Luck.Garvetra.DTO
{
	/// <summary>
	/// 库存导出dto
	/// </summary>
	public class StockExportDto
	{
		/// <summary>
		/// id
		/// </summary>
		public string Id { get; set; }

		/// <summary>
		/// 商品编号
		/// </summary>
		[Description("商品编号")]
		public string GoodsCode { get; set; }
		/// <summary>
		/// 商品名称
		/// </summary>
		[Description("商品名称")]
		public string GoodsName { get; set; }
		/// <summary>
		/// 商品简码
		/// </summary>
		[Description("商品简码")]
		public string NameCode { get; set; }
		/// <summary>
		/// 商品分类
		/// </summary>
		[Description("商品分类")]
		public string ClassName { get; set; }
		/// <summary>
		/// 是否赠品
		/// </summary>
		[Description("商品类型")]
		public string IsGift { get; set; }
		/// <summary>
		/// 库存
		/// </summary>
		[Description("库存数量")]
		public string StockNum { get; set; }
		/// <summary>
		/// 平均加权进价
		/// </summary>
		[Description("平均加权进价")]
		public string AveragePrice { get; set; }
		/// <summary>
		/// 总金额
		/// </summary>
		[Description("总金额")]
		public string Money { get; set; }

		/// <summary>
		/// 门店名称
		/// </summary>
		[Description("店铺")]
		public string ShopName { get; set; }
		/// <summary>
		/// 商品货号
		/// </summary>
		[Description("货号")]
		public string SpecsNo { get; set; }
		/// <summary>
		/// 商品规格名称
		/// </summary>
		[Description("规格信息")]
		public string SpecsName { get; set; }
	}
}
