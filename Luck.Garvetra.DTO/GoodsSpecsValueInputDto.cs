namespace Luck.Garvetra.DTO
{
	/// <summary>
	/// Input for one value under a specification key. SpecsId points to the key.
	/// </summary>
	public class GoodsSpecsValueInputDto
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
	}
}
