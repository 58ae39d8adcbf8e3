using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.DTO
{
	/// <summary>
	/// Link between one goods item and one specification key/value pair. Both the IDs and the names
	/// are carried, so an edit must change them together.
	/// </summary>
	public class GoodsSpecsListDto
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
		public string GoodsID { get; set; }
		#endregion

		#region 商品规格键ID
		/// <summary>
		/// 商品规格键ID
		/// </summary>
		public string SpecsKeyID { get; set; }
		#endregion

		#region 商品规格键名称
		/// <summary>
		///商品规格键
		/// </summary>
		public string SpecsKeyName { get; set; }
		#endregion

		#region 商品规格键值ID
		/// <summary>
		/// 商品规格键值ID
		/// </summary>
		public string SpecsValueID { get; set; }
		#endregion

		#region 商品规格键值名称
		/// <summary>
		/// 商品规格键值名称
		/// </summary>
		public string SpecsValueName { get; set; }
		#endregion

		#region 门店ID
		/// <summary>
		/// 门店ID
		/// </summary>
		public int CompID { get; set; }
		#endregion

		#region 规格数量
		/// <summary>
		/// 规格数量
		/// </summary>
		public int SoftNum { get; set; }
		#endregion

	}
}
