using Luck.Common.Core;
using System.ComponentModel;

namespace Luck.Garvetra.DTO
{
	/// <summary>
	/// Export row for the gift log. GoodsType and CreateTime arrive as already formatted text. The
	/// two [Ignore] IDs at the end are carried for lookups and have no caption.
	/// </summary>
	public class OilGiveawayLogReportDto
	{
		#region 订单编号
		/// <summary>
		/// 订单编号
		/// </summary>
		[Description("订单编号")]
		public string BillCode { get; set; }
		#endregion

		#region 会员卡号
		/// <summary>
		/// 会员卡号
		/// </summary>
		[Description("会员卡号")]
		public string CardID { get; set; }
		#endregion

		#region 会员名称
		/// <summary>
		/// 会员名称
		/// </summary>
		[Description("会员名称")]
		public string CardName { get; set; }
		#endregion

		#region 赠品编号
		/// <summary>
		/// 赠品编号
		/// </summary>
		[Description("赠品编号")]
		public string GoodsCode { get; set; }
		#endregion

		#region 赠品名称
		/// <summary>
		/// 赠品名称
		/// </summary>
		[Description("赠品名称")]
		public string GoodsName { get; set; }
		#endregion

		#region 赠品类型
		/// <summary>
		/// 赠品类型
		/// </summary>
		[Description("赠品类型")]
		public string GoodsType { get; set; }
		#endregion

		#region 赠品数量
		/// <summary>
		/// 赠品数量
		/// </summary>
		[Description("赠品数量")]
		public decimal GiveawayNum { get; set; }
		#endregion

		#region 操作员
		/// <summary>
		/// 操作员
		/// </summary>
		[Description("操作员")]
		public string UserName { get; set; }
		#endregion

		#region 门店名称
		/// <summary>
		/// 门店名称
		/// </summary>
		[Description("门店")]
		public string ShopName { get; set; }
		#endregion

		#region 赠送时间
		/// <summary>
		/// 赠送时间
		/// </summary>
		[Description("赠送时间")]
		public string CreateTime { get; set; }
		#endregion

		#region 操作人ID
		/// <summary>
		/// 操作人ID
		/// </summary>
		[Ignore]
		public string CreateUid { get; set; }
		#endregion

		#region 门店ID
		/// <summary>
		/// 门店ID
		/// </summary>
		[Ignore]
		public string ShopID { get; set; }
		#endregion
	}
}
