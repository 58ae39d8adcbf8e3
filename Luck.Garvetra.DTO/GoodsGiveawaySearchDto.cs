using Luck.Garvetra.Core;


namespace Luck.Garvetra.DTO
{
	/// <summary>
	/// Filter for the gift list. The dates are strings, not the long CreateTime held on the list
	/// rows, so they must be converted before they are compared.
	/// </summary>
	public class GoodsGiveawaySearchDto
	{
		#region 赠品编号
		/// <summary>
		/// 赠品编号
		/// </summary>
		public string GoodsCode { get; set; }
		#endregion

		#region 赠品分类
		/// <summary>
		/// 赠品分类
		/// </summary>
		public string GoodsClass { get; set; }
		#endregion

		#region 赠品类型
		/// <summary>
		/// 赠品类型
		/// </summary>
		public byte GoodsType { get; set; }
		#endregion

		#region 门店主体
		/// <summary>
		/// 门店主体
		/// </summary>
		public string MasterID { get; set; }
		#endregion

		#region 门店ID
		/// <summary>
		/// 门店ID
		/// </summary>
		public string ShopID { get; set; }
		#endregion

		#region  开始日期
		/// <summary>
		///  开始日期
		/// </summary>
		public string StartTime { get; set; }
		#endregion

		#region 结束日期
		/// <summary>
		/// 结束日期
		/// </summary>
		public string EndTime { get; set; }
		#endregion
	}
}
