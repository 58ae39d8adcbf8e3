using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
	/// <summary>
	/// Result of issuing one reminder reward. RewardTime is the issue time and SendTime is when
	/// sending succeeded, so the two can differ. GiveConponFail records the coupons that failed to
	/// send.
	/// </summary>
	public class MarketingRemindRewardLog : GarvetraCreateEntityBase
	{
		/// <summary>
		/// 会员ID
		/// </summary>
		public string MemID { get; set; }
		/// <summary>
		/// 提醒ID
		/// </summary>
		public string RemindID { get; set; }
		/// <summary>
		/// 提醒方式
		/// </summary>
		public int RemindType { get; set; }
		/// <summary>
		/// 发放状态
		/// </summary>
		public int RewardState { get; set; }
		/// <summary>
		/// 发放时间
		/// </summary>
		public long RewardTime { get; set; }
		/// <summary>
		/// 发放成功时间
		/// </summary>
		public long SendTime { get; set; }
		/// <summary>
		/// 赠送余额
		/// </summary>
		public decimal GiveMoney { get; set; }
		/// <summary>
		/// 赠送积分
		/// </summary>
		public decimal GivePoint { get; set; }
		/// <summary>
		/// 赠送优惠券名称
		/// </summary>
		public string GiveConpon { get; set; }
		/// <summary>
		/// 赠送优惠券失败内容
		/// </summary>
		public string GiveConponFail { get; set; }
		/// <summary>
		/// 提醒规则
		/// </summary>
		public string RemindRule { get; set; }
		/// <summary>
		/// 门店ID
		/// </summary>
		public string ShopID { get; set; }
		/// <summary>
		/// 备注
		/// </summary>
		public string Remark { get; set; }
	}
}
