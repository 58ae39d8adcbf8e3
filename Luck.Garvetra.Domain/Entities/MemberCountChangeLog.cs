using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
	/// <summary>
	/// 会员次卡操作记录
	/// </summary>
	public class MemberCountChangeLog : GarvetraCreateEntityBase
	{
		/// <summary>
		/// 业务单号
		/// </summary>
		public string BillCode { get; set; }
		/// <summary>
		/// 会员ID
		/// </summary>
		public string MemID { get; set; }
		/// <summary>
		/// 次卡ID
		/// </summary>
		public string CountID { get; set; }
		/// <summary>
		/// 商品ID(商品ID)
		/// </summary>
		public string GoodsID { get; set; }
		/// <summary>
		/// 操作前次数
		/// </summary>
		public decimal StartCount { get; set; }
		/// <summary>
		/// 变更次数
		/// </summary>
		public decimal ChangeCount { get; set; }
		/// <summary>
		/// 操作后次数
		/// </summary>
		public decimal EndCount { get; set; }
		/// <summary>
		/// 变更类型
		/// </summary>
		public int ChangeType { get; set; }
		/// <summary>
		/// 变更说明
		/// </summary>
		public string ChangeInfo { get; set; }
		/// <summary>
		/// 变更门店
		/// </summary>
		public string ShopID { get; set; }
	}
}
