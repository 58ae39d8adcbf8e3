using Luck.Common.Core;
using System.ComponentModel;

namespace Luck.Garvetra.DTO
{
	/// <summary>
	/// Export row for gifts. Each raw numeric field with [Ignore] is paired with a string field
	/// that carries a Description caption, and the string must be filled in before export.
	/// </summary>
	public class GoodsGiveawayReportDto
	{
		#region ID
		/// <summary>
		/// ID
		/// </summary>
		public string Id { get; set; }
		#endregion

		#region 赠品编号
		/// <summary>
		/// 赠品编号
		/// </summary>
		[Description("赠品编码")]
		public string GoodsCode { get; set; }
		#endregion

		#region 赠品名称
		/// <summary>
		/// 赠品名称
		/// </summary>
		[Description("赠品名称")]
		public string GoodsName { get; set; }
		#endregion

		#region 赠品简码
		/// <summary>
		/// 赠品简码
		/// </summary>
		[Description("赠品简码")]
		public string NameCode { get; set; }
		#endregion

		#region 赠品分类
		/// <summary>
		/// 赠品分类
		/// </summary>
		[Description("赠品分类")]
		public string ClassName { get; set; }
		#endregion

		#region 赠品类型
		/// <summary>
		/// 赠品类型
		/// </summary>
		[Ignore]
		public int GoodsType { get; set; }

		/// <summary>
		/// 赠品类型
		/// </summary>
		[Description("赠品类型")]
		public string GoodsTypeName { get; set; }
		#endregion

		#region 参考进价
		/// <summary>
		/// 参考进价
		/// </summary>
		[Description("参考进价")]
		public decimal XPrice { get; set; }
		#endregion

		#region 计量单位
		/// <summary>
		/// 计量单位
		/// </summary>
		[Description("计量单位")]
		public string MeasureUnit { get; set; }
		#endregion

		#region 是否上架
		/// <summary>
		/// 是否上架
		/// </summary>
		[Ignore]
		public int IsShelf { get; set; }

		/// <summary>
		/// 是否上架 
		/// </summary>
		[Description("是否上架")]
		public string IsShelfStr { get; set; }
		#endregion

		#region 门店名称
		/// <summary>
		/// 门店名称
		/// </summary>
		[Description("门店")]
		public string ShopName { get; set; }
		#endregion

		#region 创建时间
		/// <summary>
		/// 创建时间
		/// </summary>
		[Ignore]
		public long CreateTime { get; set; }
		/// <summary>
		/// The formatted text of CreateTime. Nothing in this class derives it from CreateTime.
		/// </summary>
		[Description("创建时间")]
		public string CreateTimeStr { get; set; }
		#endregion
	}
}
