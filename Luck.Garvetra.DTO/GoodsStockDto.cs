namespace Luck.Garvetra.DTO
{
	/// <summary>
	/// One stock row. StockNum and AveragePrice are decimals, so fractional stock is possible.
	/// </summary>
	public class GoodsStockDto
	{
		#region 
		/// <summary>
		/// ID
		/// </summary>
		public string Id { get; set; }
		#endregion

		#region 商品ID
		/// <summary>
		/// 商品ID
		/// </summary>
		public string GoodsID { get; set; }
		#endregion
		#region 商品编号
		/// <summary>
		/// 商品编号
		/// </summary>
		public string GoodsCode { get; set; }
		#endregion
		#region 商品名称
		/// <summary>
		/// 商品名称
		/// </summary>
		public string GoodsName { get; set; }
		#endregion
		#region 库存数量
		/// <summary>
		/// 库存数量
		/// </summary>
		public decimal StockNum { get; set; }
		#endregion
		#region 平均加权进价
		/// <summary>
		/// 平均加权进价
		/// </summary>
		public decimal AveragePrice { get; set; }
		#endregion

		/// <summary>
		/// Int shop key, kept beside the string ShopID below.
		/// </summary>
		public int CompID
		{
			get; set;
		}

		/// <summary>
		/// 门店id
		/// </summary>
		public string ShopID
		{
			// String shop ID, distinct from the int CompID above.
			get; set;
		}
	}
}
