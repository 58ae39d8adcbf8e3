using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
	/// <summary>
	/// 活动流水表
	/// </summary>
	public class ActivityLog : GarvetraCreateEntityBase
	{
		/// <summary>
		/// 流水类型
		/// </summary>
		public int OrderType { get; set; }
		/// <summary>
		/// 订单ID
		/// </summary>
		public string OrderID { get; set; }
		/// <summary>
		/// 单据编号
		/// </summary>
		public string BillCode { get; set; }
		/// <summary>
		/// 会员ID
		/// </summary>
		public string MemID { get; set; }
		/// <summary>
		/// 活动ID
		/// </summary>
		public string ActId { get; set; }
		/// <summary>
		/// 活动类型
		/// </summary>
		public int ActType { get; set; }
		/// <summary>
		/// 会员账户类型
		/// </summary>
		public int AccountType { get; set; }
		/// <summary>
		/// 赠送金额/BP
		/// </summary>
		public decimal GiveMoney { get; set; }
		/// <summary>
		/// 赠送积分
		/// </summary>
		public decimal GivePoint { get; set; }
		/// <summary>
		/// 门店ID
		/// </summary>
		public string ShopID { get; set; }
		/// <summary>
		/// 减免金额
		/// </summary>
		public decimal ReduceAmount { get; set; }
	}
}
