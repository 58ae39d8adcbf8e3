using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
	/// <summary>
	/// Per-shop price settings of one goods item. The price type and its low and high bounds apply
	/// to the goods as a whole, and per-specification prices sit in GoodsShopPrice.
	/// </summary>
	public class GoodsShopPriceSettingDto
	{
		#region 分店卖价类型
		/// <summary>
		/// 分店卖价类型
		/// </summary>
		public int SellingPriceType { get; set; }
		#endregion

		#region 【类型】分店卖价低价
		/// <summary>
		/// 【类型】分店卖价低价
		/// </summary>
		public decimal LowSellingPrice { get; set; }
		#endregion

		#region 【类型】分店卖价高价
		/// <summary>
		/// 【类型】分店卖价高价
		/// </summary>
		public decimal MaxSellingPrice { get; set; }
		#endregion

		#region 【商品】是否上架
		/// <summary>
		/// 【商品】是否上架
		/// </summary>
		public int GoodsFlag { get; set; }
		#endregion

		#region 门店ID
		/// <summary>
		/// 门店ID
		/// </summary>
		public string ShopID { get; set; }
		#endregion

		#region GoodsID
		/// <summary>
		/// GoodsID
		/// </summary>
		public string GoodsID { get; set; }
		#endregion
		#region 【商品】分店相关
		/// <summary>
		/// 【商品】分店相关
		/// </summary>
		public List<GoodsShopPriceSettingInfoDto> GoodsShopPrice { get; set; }
		#endregion
	}

	/// <summary>
	/// Price of one specification in one shop. IsEnableSpecs is an int flag for whether this
	/// specification price is used.
	/// </summary>
	public class GoodsShopPriceSettingInfoDto
	{
		#region GoodsID
		/// <summary>
		/// GoodsID
		/// </summary>
		public string GoodsID { get; set; }
		#endregion

		#region SpecsID
		/// <summary>
		/// SpecsID
		/// </summary>
		public string SpecsID { get; set; }
		#endregion

		#region SpecsName
		/// <summary>
		/// SpecsName
		/// </summary>
		public string SpecsName { get; set; }
		#endregion

		#region 启用规格价格
		/// <summary>
		/// 启用规格价格
		/// </summary>
		public int IsEnableSpecs { get; set; }
		#endregion

		#region Price
		/// <summary>
		/// Price
		/// </summary>
		public decimal Price { get; set; }
		#endregion

		#region Specials
		/// <summary>
		/// Specials
		/// </summary>
		public decimal Specials { get; set; }
		#endregion
		#region 计时商品计费规则
		/// <summary>
		/// 计时商品计费规则
		/// </summary>
		public TimeGoodsBillingRulesDto BillingRules { get; set; }
		#endregion
	}
}
