namespace Luck.Garvetra.DTO
{
	/// <summary>
	/// Input for adding or editing a specification key. SpecsSort orders the keys.
	/// </summary>
	public class GoodsSpecsKeyInputDto
	{
		#region ID
		/// <summary>
		/// ID
		/// </summary>
		public string Id { get; set; }
		#endregion

		#region 规格名称
		/// <summary>
		/// 规格名称
		/// </summary>
		public string SpecsName { get; set; }
		#endregion

		#region 规格排序
		/// <summary>
		/// 规格排序
		/// </summary>
		public int SpecsSort { get; set; }
		#endregion
	}
}
