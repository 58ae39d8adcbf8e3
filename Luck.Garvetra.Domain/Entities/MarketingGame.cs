using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
	/// <summary>
	/// Game definition. GameState and GameType are stored as byte, so their coded values (1 to 3
	/// for state, 1 to 5 for type) must stay within 0 to 255. IsDouble, IsWinningNum and
	/// IsLuckyDrawNum are 0/1 switches, and WinningNum and LuckyDrawNum only apply when their
	/// switch is 1. Times are stored as long values, not DateTime.
	/// </summary>
	public class MarketingGame : GarvetraEntityBase
	{
		/// <summary>
		/// 游戏名称
		/// </summary>
		public string GameName { get; set; }
		/// <summary>
		/// 游戏状态 1进行中 2未开始 3已结束
		/// </summary>
		public byte GameState { get; set; }
		/// <summary>
		/// 游戏类型 1抽奖转盘 2抽奖拆蛋 3活动 4竞赛 5幸运大考验
		/// </summary>
		public byte GameType { get; set; }
		/// <summary>
		/// 开始时间
		/// </summary>
		public long StartTime { get; set; }
		/// <summary>
		/// 结束时间
		/// </summary>
		public long EndTime { get; set; }
		/// <summary>
		/// 主办方说明
		/// </summary>
		public string SponsorExplain { get; set; }
		/// <summary>
		/// 规则说明
		/// </summary>
		public string RuleExplain { get; set; }
		/// <summary>
		/// 抽奖限制
		/// </summary>
		public byte LuckDrawType { get; set; }
		/// <summary>
		/// 消费满额数
		/// </summary>
		public decimal LuckDrawLimit { get; set; }
		/// <summary>
		/// 能参与游戏的次数
		/// </summary>
		public int LuckDrawNum { get; set; }
		/// <summary>
		/// 能参与游戏的次数是否翻倍 0关闭 1开启
		/// </summary>
		public byte IsDouble { get; set; }
		/// <summary>
		/// 是否有中奖次数限制 0关闭 1开启
		/// </summary>
		public byte IsWinningNum { get; set; }
		/// <summary>
		/// 是否有抽奖次数限制 0关闭 1开启
		/// </summary>
		public byte IsLuckyDrawNum { get; set; }
		/// <summary>
		/// 会员中奖次数
		/// </summary>
		public int WinningNum { get; set; }
		/// <summary>
		/// 会员抽奖次数
		/// </summary>
		public int LuckyDrawNum { get; set; }
		/// <summary>
		/// 二维码
		/// </summary>
		public string GameQRCode { get; set; }
	}
}
