using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
	/// <summary>
	/// Record of one game play by a member. GameLogState uses 1 for not redeemed and 2 for
	/// redeemed. IsWinning uses 1 for a win and 2 for a loss, so 0 is not a valid state. CreateTime
	/// is declared here because the class has no base class.
	/// </summary>
	public class MarketingGameLog
	{
		/// <summary>
		/// 主键
		/// </summary>
		public string Id { get; set; }
		/// <summary>
		/// 游戏ID
		/// </summary>
		public string GameID { get; set; }
		/// <summary>
		/// 游戏类型
		/// </summary>
		public byte GameType { get; set; }
		/// <summary>
		/// 游戏名称
		/// </summary>
		public string GameName { get; set; }
		/// <summary>
		/// 奖品ID
		/// </summary>
		public string GamePrizeID { get; set; }
		/// <summary>
		/// 奖品名称
		/// </summary>
		public string PrizeName { get; set; }
		/// <summary>
		/// 会员ID
		/// </summary>
		public string MemID { get; set; }
		/// <summary>
		/// 核销状态 1未核销 2已核销
		/// </summary>
		public byte GameLogState { get; set; }
		/// <summary>
		/// 是否中奖 1:中奖 2：未中奖
		/// </summary>
		public byte IsWinning { get; set; }
		/// <summary>
		/// 游戏发起时间
		/// </summary>
		public long CreateTime { get; set; }
		/// <summary>
		/// 营销活动公司绑定GarveTra公司
		/// </summary>
		public int CompID { get; set; }
	}
}
