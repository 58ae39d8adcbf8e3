using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
	/// <summary>
	/// 会员刷卡日志
	/// </summary>
	public class MemberSwingCardLog : EntityBase<string>
	{
		/// <summary>
		/// 会员ID
		/// </summary>
		public string MemID { get; set; }
		/// <summary>
		/// 获得积分
		/// </summary>
		public int Point { get; set; }
		/// <summary>
		/// 刷卡地址
		/// </summary>
		public string ShopID { get; set; }
		/// <summary>
		/// 公司
		/// </summary>
		public int CompID { get; set; }
		/// <summary>
		/// 刷卡人
		/// </summary>
		public string CreateUid { get; set; }
		/// <summary>
		/// 刷卡时间
		/// </summary>
		public long CreateTime { get; set; }
	}
}
