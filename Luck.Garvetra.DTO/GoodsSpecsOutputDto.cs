namespace Luck.Garvetra.DTO
{
	/// <summary>
	/// One specification of a goods item. XPrice is the purchase price, Price the retail price and
	/// Specials the transaction price. IsDelete is an int flag.
	/// </summary>
	public class GoodsSpecsOutputDto
	{
		#region ID
		/// <summary>
		/// ID
		/// </summary>
		public string Id { get; set; }
		#endregion

		#region 商品ID
		/// <summary>
		/// 商品ID
		/// </summary>
		public string GoodsId { get; set; }
		#endregion

		#region 规格明细
		/// <summary>
		/// 规格明细
		/// </summary>
		public string SpecsDetail { get; set; }
		#endregion

		#region 规格编码
		/// <summary>
		/// 规格编码
		/// </summary>
		public string SpecsNo { get; set; }
		#endregion

		#region 商品进价
		/// <summary>
		/// 商品进价
		/// </summary>
		public decimal XPrice { get; set; }
		#endregion

		#region  商品零售价
		/// <summary>
		/// 商品零售价
		/// </summary>
		public decimal Price { get; set; }
		#endregion

		#region  商品成交价
		/// <summary>
		///  商品成交价
		/// </summary>
		public decimal Specials { get; set; }
		#endregion

		#region 删除关联标记
		/// <summary>
		/// 删除关联标记
		/// </summary>
		public int IsDelete { get; set; }
		#endregion

		#region 创建时间
		/// <summary>
		/// 创建时间
		/// </summary>
		public long CreateTime { get; set; }
		#endregion

		/// <summary>
		/// Int shop key, unlike the string ShopID used on other DTOs.
		/// </summary>
		public int CompID
		{
			get; set;
		}
	}
}
