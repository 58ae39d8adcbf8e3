namespace Luck.Garvetra.DTO
{
	/// <summary>
	/// One specification row in a per-shop price update. Price is the retail price, and the
	/// selling-price type with its low and high bounds travels beside it.
	/// </summary>
	public class UpdatePricesGoodsDto
	{
		#region 商品ID
		/// <summary>
		/// 商品ID
		/// </summary>
		public string GoodsID { get; set; }
		#endregion

		#region 规格ID
		/// <summary>
		/// 规格ID
		/// </summary>
		public string SpecsId { get; set; }
		#endregion

		#region 门店设置ID
		/// <summary>
		/// 门店设置ID
		/// </summary>
		public string ShopSettingID { get; set; }
		#endregion

		#region 商品编号
		/// <summary>
		/// 商品编号
		/// </summary>
		public string GoodsCode { get; set; }
		#endregion

		#region 规格编码
		/// <summary>
		/// 规格编码
		/// </summary>
		public string SpecsNo { get; set; }
		#endregion

		#region 规格明细
		/// <summary>
		/// 规格明细
		/// </summary>
		public string SpecsDetail { get; set; }
		#endregion

		#region 商品名称
		/// <summary>
		/// 商品名称
		/// </summary>
		public string GoodsName { get; set; }
		#endregion

		#region 零售价
		/// <summary>
		/// 零售价
		/// </summary>
		public decimal Price { get; set; }
		#endregion

		#region 规格名称
		/// <summary>
		/// 规格名称
		/// </summary>
		public string SpecsName { get; set; }
		#endregion

		#region 商品类别
		/// <summary>
		/// 商品类别
		/// </summary>
		public int GoodsType { get; set; }
		#endregion

		#region 商品规格计量方式
		/// <summary>
		/// 商品规格计量方式
		/// </summary>
		public int SpecsType { get; set; }
		#endregion

		#region 是否称重
		/// <summary>
		/// 是否称重
		/// </summary>
		public int IsWeighable { get; set; }
		#endregion

		#region 门店ID
		/// <summary>
		/// 门店ID
		/// </summary>
		public string ShopID { get; set; }
		#endregion

		#region 门店名称
		/// <summary>
		/// 门店名称
		/// </summary>
		public string ShopName { get; set; }
		#endregion

		/// <summary>
		/// 图片
		/// </summary>
		public string Images { get; set; }


		/// <summary>
		/// Same meaning as SellingPriceType in GoodsShopPriceSettingDto. LowSellingPrice and
		/// MaxSellingPrice give the allowed range.
		/// </summary>
		public int SellingPriceType { get; set; }

		/// <summary>
		/// Lower bound of the shop selling price. Nothing here checks that it is no greater than
		/// MaxSellingPrice.
		/// </summary>
		public decimal LowSellingPrice { get; set; }

		/// <summary>
		/// Upper bound of the shop selling price, paired with LowSellingPrice.
		/// </summary>
		public decimal MaxSellingPrice { get; set; }

		public string GoodsTypeName { get; set; }

		public string MeasureUnit { get; set; }
	}
}
