/*
 * Paged search input for reservation item goods: page number and rows per page, an optional
 * fuzzy-match Key and class ID, and a required goods type.
 */
using System.ComponentModel.DataAnnotations;

namespace Luck.Garvetra.DTO
{
	/// <summary>
	/// Page, Rows and GoodsType are ints, so a value left out of the request binds as 0 and still
	/// passes Required, which fails only on null.
	/// </summary>
	public class GetReservationItemGoodsInPutDto
	{

		#region 页码
		/// <summary>
		/// 页码
		/// </summary>
		[Required(AllowEmptyStrings = false, ErrorMessage = "不可为空")]
		public int Page { get; set; }
		#endregion
		#region 每页行数
		/// <summary>
		/// 每页行数
		/// </summary>
		[Required(AllowEmptyStrings = false, ErrorMessage = "不可为空")]
		public int Rows { get; set; }
		#endregion
		#region 模糊搜索商品关键字
		/// <summary>
		/// 模糊搜索商品关键字
		/// </summary>
		public string Key { get; set; }
		#endregion

		#region 商品分类ID
		/// <summary>
		/// 商品分类ID
		/// </summary>
		public string ClassId { get; set; }
		#endregion

		#region 商品类型
		/// <summary>
		/// 商品类型
		/// </summary>
		[Required(AllowEmptyStrings = false, ErrorMessage = "不可为空")]
		public int GoodsType { get; set; }
		#endregion
	}
}
