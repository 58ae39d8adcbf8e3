using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
	/// <summary>
	/// 活动发放记录表
	/// </summary>
	public class ActivityRewardLog : GarvetraCreateEntityBase
	{
		/// <summary>
		/// 注册会员ID
		/// </summary>
		public string RegMemID { get; set; }
		/// <summary>
		/// 推荐会员ID 拉新和助力使用
		/// </summary>
		public string RefMemID { get; set; }
		/// <summary>
		/// 活动ID
		/// </summary>
		public string ActID { get; set; }
		/// <summary>
		/// 活动类型
		/// </summary>
		public int ActType { get; set; }
		/// <summary>
		/// 发放状态
		/// </summary>
		public int RewardState { get; set; }
		/// <summary>
		/// 发放时间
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
		/// 赠送优惠券
		/// </summary>
		public string GiveConpon { get; set; }
		/// <summary>
		/// 赠送优惠券失败内容
		/// </summary>
		public string GiveConponFail { get; set; }
		/// <summary>
		/// 活动规则
		/// </summary>
		public string ActivityRule { get; set; }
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
