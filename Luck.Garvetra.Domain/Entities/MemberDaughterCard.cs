using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
	/// <summary>
	/// 副卡表
	/// </summary>
	public class MemberDaughterCard : GarvetraEntityBase
	{
		/// <summary>
		/// 会员ID
		/// </summary>
		public string MemId { get; set; }
		/// <summary>
		/// 副卡账号
		/// </summary>
		public string DauCardID { get; set; }
		/// <summary>
		/// 副卡姓名
		/// </summary>
		public string DauCardName { get; set; }
		/// <summary>
		/// 联系人电话
		/// </summary>
		public string DauMobile { get; set; }
		/// <summary>
		/// 车牌号
		/// </summary>
		public string PlateNumber { get; set; }
		/// <summary>
		/// 密码
		/// </summary>
		public string PassWord { get; set; }
		/// <summary>
		/// 是否开启付款码密码
		/// </summary>
		public int IsOpenPwd { get; set; }
		/// <summary>
		/// 单笔限额
		/// </summary>
		public decimal SingleQuota { get; set; }
		/// <summary>
		/// 剩余金额
		/// </summary>
		public decimal SurplusQuota { get; set; }
		/// <summary>
		/// 是否限制额度
		/// </summary>
		public int IsLimitQuota { get; set; }
		/// <summary>
		/// 已用金额
		/// </summary>
		public decimal UseQuota { get; set; }
		/// <summary>
		/// 有效期
		/// </summary>
		public long PassDate { get; set; }
		/// <summary>
		/// 备注
		/// </summary>
		public string Remark { get; set; }
		/// <summary>
		/// 状态，0不可用，1可用
		/// </summary>
		public int State { get; set; }
	}
}
