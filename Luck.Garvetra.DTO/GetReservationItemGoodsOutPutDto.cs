namespace Luck.Garvetra.DTO
{
	/// <summary>
	/// Goods picker result. It carries both a numeric type and its display name, and both must be
	/// set together.
	/// </summary>
	public class GetReservationItemGoodsOutPutDto
	{
		#region 商品ID
		/// <summary>
		/// 商品ID
		/// </summary>
		public string GoodId { get; set; }
		#endregion

		#region 商品编号
		/// <summary>
		/// 商品编号
		/// </summary>
		public string GoodsCode { get;  set; }
		#endregion

		#region 商品名称
		/// <summary>
		/// 商品名称
		/// </summary>
		public string GoodsName { get; set; }
		#endregion

		#region 商品类别
		/// <summary>
		/// 商品类别
		/// </summary>
		public string GoodsClass { get; set; }
		#endregion

		#region 商品价格
		/// <summary>
		/// 商品价格
		/// </summary>
		public decimal Price { get; set; }
		#endregion

		#region 价格类型
		/// <summary>
		/// 价格类型
		/// </summary>
		public int SellingPriceType { get;  set; }
		#endregion

		#region 商品类型
		/// <summary>
		/// 商品类型
		/// </summary>
		public int  GoodsType { get; set; }
		#endregion

		#region 商品类型名称

		/// <summary>
		/// Display text for GoodsType. It is not derived here.
		/// </summary>
		public string GoodsTypeName { get; set; }
		#endregion

		/// <summary>
		/// 商品图片
		/// </summary>
		public string ItemImg { get; set; }
	}
}
