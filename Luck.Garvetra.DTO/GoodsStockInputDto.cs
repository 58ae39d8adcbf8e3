namespace Luck.Garvetra.DTO
{
	/// <summary>
	/// Stock search input. Unlike SearchStockDto, the Logic fields are strings and the amounts are
	/// non-nullable, so an omitted amount arrives as 0.
	/// </summary>
	public class GoodsStockInputDto
	{
		#region 门店ID
		/// <summary>
		/// 门店ID
		/// </summary>
		public string ShopID { get; set; }
		#endregion
		#region 商品名称
		/// <summary>
		/// 商品名称
		/// </summary>
		public string GoodsName { get; set; }
		#endregion
		#region 分类ID
		/// <summary>
		/// 分类ID
		/// </summary>
		public string GoodsClass { get; set; }
		#endregion
		#region StockNum
		/// <summary>
		/// StockNum
		/// </summary>
		public string LogicStockNum { get; set; }
		#endregion
		#region 库存数量
		/// <summary>
		/// 库存数量
		/// </summary>
		public decimal StockNum { get; set; }
		#endregion
		#region AveragePrice
		/// <summary>
		/// AveragePrice
		/// </summary>
		public string LogicAveragePrice { get; set; }
		#endregion
		#region 平均加权进价
		/// <summary>
		/// 平均加权进价
		/// </summary>
		public decimal AveragePrice { get; set; }
		#endregion

	}
}
