namespace Luck.Garvetra.DTO
{
	/// <summary>
	/// Stock search. Each nullable amount is paired with a byte Logic field that picks the
	/// comparison (greater, less or equal) according to the summaries. Null keeps "no value"
	/// distinct from 0.
	/// </summary>
	public class SearchStockDto
	{
		#region 平均价大于小于等于
		/// <summary>
		/// 平均价大于小于等于
		/// </summary>
		public decimal? AveragePrice { get; set; }
		#endregion

		#region AveragePrice
		/// <summary>
		/// AveragePrice
		/// </summary>
		public byte LogicAveragePrice { get; set; }
		#endregion

		#region 库存大于小于等于
		/// <summary>
		/// 库存大于小于等于
		/// </summary>
		public decimal? StockNum { get; set; }
		#endregion

		#region StockNum
		/// <summary>
		/// StockNum
		/// </summary>
		public byte LogicStockNum { get; set; }
		#endregion

		#region 商品名称
		/// <summary>
		/// 商品名称
		/// </summary>
		public string GoodsName { get; set; }
		#endregion

		#region 商品分类
		/// <summary>
		/// 商品分类
		/// </summary>
		public string GoodsClass { get; set; }
		#endregion

		#region 商品货号
		/// <summary>
		/// 商品货号
		/// </summary>
		public string SpecsNo { get; set; }
		#endregion

		#region 是否赠品
		/// <summary>
		/// 是否赠品
		/// </summary>
		public int IsGift { get; set; }
		#endregion

		#region 商品类型
		/// <summary>
		/// 商品类型
		/// </summary>
		public int GoodsType { get; set; }
		#endregion
	}
}
