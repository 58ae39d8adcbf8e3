using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
	/// <summary>
	/// Prize option of a game. Probability is a decimal weight, and the class itself never checks
	/// that the weights of one game add up. PrizeType 1 is a thank-you placeholder and 2 is a real
	/// prize. Each Is* flag decides whether its paired Give* value is applied.
	/// </summary>
	public class MarketingGamePrize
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
		/// 奖品类型 1谢谢 2幸运
		/// </summary>
		public byte PrizeType { get; set; }
		/// <summary>
		/// 奖品名称
		/// </summary>
		public string PrizeName { get; set; }
		/// <summary>
		/// 奖品数量
		/// </summary>
		public int PrizeNum { get; set; }
		/// <summary>
		/// 概率
		/// </summary>
		public decimal Probability { get; set; }
		/// <summary>
		/// 排序号
		/// </summary>
		public int Sort { get; set; }
		/// <summary>
		/// 是否赠送余额
		/// </summary>
		public int IsGiveMoney { get; set; }
		/// <summary>
		/// 赠送余额
		/// </summary>
		public decimal GiveMoney { get; set; }
		/// <summary>
		/// 是否赠送积分
		/// </summary>
		public int IsGivePoint { get; set; }
		/// <summary>
		/// 赠送积分
		/// </summary>
		public decimal GivePoint { get; set; }
		/// <summary>
		/// 是否赠送优惠券
		/// </summary>
		public int IsGiveConpon { get; set; }
		/// <summary>
		/// 赠送优惠券
		/// </summary>
		public string GiveConpon { get; set; }
		/// <summary>
		/// 是否赠送礼品
		/// </summary>
		public int IsGiveGift { get; set; }
		/// <summary>
		/// 赠送礼品
		/// </summary>
		public string GiveGift { get; set; }
		/// <summary>
		/// 营销活动公司绑定GarveTra公司
		/// </summary>
		public int CompID { get; set; }		
	}
}
