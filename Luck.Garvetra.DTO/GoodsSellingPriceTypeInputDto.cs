namespace Luck.Garvetra.DTO
{
	/// <summary>
	/// Input for changing a goods item's selling-price type. Low and high bounds are decimals, and
	/// nothing here enforces Low ≤ Max.
	/// </summary>
	public class GoodsSellingPriceTypeInputDto
	{

		#region GoodsID
		/// <summary>
		/// GoodsID
		/// </summary>
		public string GoodsID { get; set; }
		#endregion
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
		


	}
}
