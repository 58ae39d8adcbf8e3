using Luck.Garvetra.Domain.Entities;
using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
	/// <summary>
	/// A specification key with its values. ValueList holds domain entities rather than DTOs, so
	/// any change to those entities changes this output.
	/// </summary>
	public class GoodsSpecsKeyOutputDto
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

		#region 规格明细
		/// <summary>
		/// 规格明细
		/// </summary>
		public List<GoodsSpecsValue> ValueList { get; set; }
		#endregion
	}
}
