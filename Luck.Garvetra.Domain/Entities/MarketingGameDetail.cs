using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
	/// <summary>
	/// One reward line of a game play, linked to MarketingGameLog through GameLogID. It has no base
	/// class, so Id and CompID are declared here and nothing on a base type fills them. Only the
	/// fields matching GiveType carry meaning. WriteOffState is 1 while unredeemed and 2 once
	/// redeemed.
	/// </summary>
	public class MarketingGameDetail
	{
		/// <summary>
		/// 主键
		/// </summary>
		public string Id { get; set; }
		/// <summary>
		/// 给予记录ID
		/// </summary>
		public string GameLogID { get; set; }
		/// <summary>
		/// 给予方式
		/// </summary>
		public byte GiveType { get; set; }
		/// <summary>
		/// 赠送余额
		/// </summary>
		public decimal GiveMoney { get; set; }
		/// <summary>
		/// 赠送积分
		/// </summary>
		public decimal GivePoint { get; set; }
		/// <summary>
		/// 赠送优惠券ID
		/// </summary>
		public string GiveConponID { get; set; }
		/// <summary>
		/// 赠送优惠券名称
		/// </summary>
		public string GiveConponName { get; set; }
		/// <summary>
		/// 赠送优惠券数量
		/// </summary>
		public int GiveConponQty { get; set; }
		/// <summary>
		/// 赠送礼物ID
		/// </summary>
		public string GiveGiftID { get; set; }
		/// <summary>
		/// 赠送礼物名称
		/// </summary>
		public string GiveGiftName { get; set; }
		/// <summary>
		/// 赠送礼物数量
		/// </summary>
		public int GiveGiftQty { get; set; }
		/// <summary>
		/// 核销状态 1未核销 2已核销
		/// </summary>
		public byte WriteOffState { get; set; }
		/// <summary>
		/// 核销时间
		/// </summary>
		public long WriteOffTime { get; set; }
		/// <summary>
		/// 营销活动公司绑定GarveTra公司
		/// </summary>
		public int CompID { get; set; }
	}
}
