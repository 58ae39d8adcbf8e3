using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
	/// <summary>
	/// Per-member draw counter for one game. The expected key is the pair MemID and GameID, with
	/// Qty as the running count.
	/// </summary>
	public class MarketingGameMemNum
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
		/// 游戏ID
		/// </summary>
		public string GameID { get; set; }
		/// <summary>
		/// 抽奖次数
		/// </summary>
		public int Qty { get; set; }
		/// <summary>
		/// 营销活动公司绑定GarveTra公司
		/// </summary>
		public int CompID { get; set; }
	}

}
