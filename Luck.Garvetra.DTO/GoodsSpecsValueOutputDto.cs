namespace Luck.Garvetra.DTO
{
	/// <summary>
	/// A stored specification value. IsDelete is an int flag, and CompID is the int shop key.
	/// </summary>
	public class GoodsSpecsValueOutputDto
	{
		#region ID
		/// <summary>
		/// ID
		/// </summary>
		public string Id { get; set; }
		#endregion

		#region 规格ID
		/// <summary>
		/// 规格ID
		/// </summary>
		public string SpecsId { get; set; }
		#endregion

		#region 规格值
		/// <summary>
		/// 规格值
		/// </summary>
		public string SpecsValue { get; set; }
		#endregion

		#region 规格排序
		/// <summary>
		/// 规格排序
		/// </summary>
		public int SpecsSort { get; set; }
		#endregion

		#region 删除标记
		/// <summary>
		/// 删除标记
		/// </summary>
		public int IsDelete { get; set; }
		#endregion

		#region 门店ID
		/// <summary>
		/// 门店ID
		/// </summary>
		public int CompID { get; set; }
		#endregion
	}
}
