using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
	/// <summary>
	/// 会员标签(MemberLbaelSeting.cs)
	/// </summary>
	public class MemberTag
	{
		/// <summary>
		/// 主键
		/// </summary>
		public string Id { get; set; }
		/// <summary>
		/// 会员ID
		/// </summary>
		public string MemID { get; set; }
		/// <summary>
		/// 标签ID
		/// </summary>
		public string MemTagID { get; set; }
		/// <summary>
		/// 公司
		/// </summary>
		public int CompID { get; set; }
		/// <summary>
		/// 时间
		/// </summary>
		public long CreateTime { get; set; }
		/// <summary>
		/// 类型
		/// </summary>
		public int ActionType { get; set; }
	}
}
