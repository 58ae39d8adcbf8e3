using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
	/// <summary>
	/// Self-service switches per company, with 0 for off and 1 for on. There is no base class, so
	/// the expected key is Id, with one row for each CompID.
	/// </summary>
	public class SelfPaySetting
	{
		public string Id { get; set; }
		/// <summary>
		/// 是否开启闪卡加油 0关闭 1开启
		/// </summary>
		public int IsOpenSanke { get; set; }
		/// <summary>
		/// 是否开启充值 0关闭 1开启
		/// </summary>
		public int IsOpenTopUp { get; set; }
		/// <summary>
		/// 是否开启消费 0关闭 1开启
		/// </summary>
		public int IsOpenConsume { get; set; }
		/// <summary>
		/// 是否开启使用优惠券 0关闭 1开启
		/// </summary>
		public int IsUseConpon { get; set; }
		/// <summary>
		/// 是否开启积分抵扣 0关闭 1开启
		/// </summary>
		public int IsUsePoint { get; set; }
		/// <summary>
		/// 公司编号主键
		/// </summary>
		public int CompID { get; set; }
		/// <summary>
		/// 是否开启跳转注册 0关闭 1开启
		/// </summary>
		public int IsGotoReg { get; set; }
	}
}
