/*
 * Holds one row of a failed batch goods delete: the goods ID, code and name, plus the error text
 * in Remark, each with a Description label.
 */
using Luck.Garvetra.Core;
using System.ComponentModel;

namespace Luck.Garvetra.DTO
{
	/// <summary>
	/// The goods ID is kept in the property named Goods.
	/// </summary>
	public class GoodsBatchDeleteErrDto
	{

		#region 商品ID

		/// <summary>
		/// 商品ID
		/// </summary>
		[Description("商品ID")]
		public string Goods { get; set; }

		#endregion

		#region 商品编号

		/// <summary>
		/// 商品编号
		/// </summary>
		[Description("商品编号")]
		public string GoodsCode { get; set; }

		#endregion

		#region 商品名称

		/// <summary>
		/// 商品名称
		/// </summary>
		[Description("商品名称")]
		public string GoodsName { get; set; }

		#endregion

		#region 错误信息

		/// <summary>
		/// 错误信息
		/// </summary>
		[Description("错误信息")]
		public string Remark { get; set; }

		#endregion
	}
}
