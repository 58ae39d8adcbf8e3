using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
	/// <summary>
	/// 延期记录
	/// </summary>
	public class MemberDelayLog : GarvetraCreateEntityBase
	{
		/// <summary>
		/// 会员ID(如果充值先搜索会员,再获取里面的的优惠卷进行使用,这个时候需要会员ID)
		/// </summary>
		public string MemID { get; set; }
		/// <summary>
		/// 当前有效期
		/// </summary>
		public long PassDate { get; set; }
		/// <summary>
		/// 延期时间
		/// </summary>
		public long DelayTime { get; set; }
		/// <summary>
		/// 延期备注
		/// </summary>
		public string Remark { get; set; }
		/// <summary>
		/// 有效期方式1余额2卡级有效期
		/// </summary>
		public int MoneyType { get; set; }
		/// <summary>
		/// 延期价
		/// </summary>
		public decimal Money { get; set; }
		/// <summary>
		/// 延期门店
		/// </summary>
		public string ShopID { get; set; }
		/// <summary>
		/// 延期次数
		/// </summary>
		public int DelayNum { get; set; }
		/// <summary>
		/// 延期方式1充值2金额自动延期3寄语
		/// </summary>
		public int DelayType { get; set; }
	}
}
