using Luck.Garvetra.Core;
using System.ComponentModel;

namespace Luck.Garvetra.DTO
{
	/// <summary>
	/// Row written back for one failed line of a batch stock transfer. Fields stay strings so the
	/// submitted values can be reported even when they are not valid.
	/// </summary>
	public class AllotGoodsBatchDataErrDto
	{

		#region 商品编号

		/// <summary>
		/// 商品编号
		/// </summary>
		[Description("商品编号")]
		public string GoodsCode { get; set; }

		#endregion

		#region 商品货号

		/// <summary>
		/// 商品货号
		/// </summary>
		[Description("商品货号")]
		public string SpecsNo { get; set; }

		#endregion

		#region 调出门店编号

		/// <summary>
		/// 调出门店编号
		/// </summary>
		[Description("调出门店编号")]
		public string DCShopID { get; set; }

		#endregion

		#region 调入门店编号

		/// <summary>
		/// 调入门店编号
		/// </summary>
		[Description("调入门店编号")]
		public string DRShopID { get; set; }

		#endregion

		#region 调拨数量

		/// <summary>
		/// 调拨数量
		/// </summary>
		[Description("调拨数量")]
		public string StockNum { get; set; }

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
