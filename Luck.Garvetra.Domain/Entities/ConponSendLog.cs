using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
	/// <summary>
	/// 优惠券发行记录(ConponSendLog.cs)
	/// </summary>
	public class ConponSendLog : GarvetraCreateEntityBase
	{
		/// <summary>
		/// 流水号
		/// </summary>
		public string ConponCode { get; set; }
		/// <summary>
		/// 优惠券ID
		/// </summary>
		public string ConponID { get; set; }
		/// <summary>
		/// 优惠券类型
		/// </summary>
		public int Category { get; set; }
		/// <summary>
		/// 会员ID
		/// </summary>
		public string MemID { get; set; }
		/// <summary>
		/// 优惠券状态
		/// </summary>
		public int State { get; set; }
		/// <summary>
		/// 有效期起始时间
		/// </summary>
		public long StartTime { get; set; }
		/// <summary>
		/// 有效期终止时间
		/// </summary>
		public long EndTime { get; set; }
		/// <summary>
		/// 派送时间
		/// </summary>
		public long SendTime { get; set; }
		/// <summary>
		/// 优惠卷使用时间
		/// </summary>
		public long UseTime { get; set; }
		/// <summary>
		/// 门店ID
		/// </summary>
		public string ShopID { get; set; }
		/// <summary>
		/// 优惠券兑换来源
		/// </summary>
		public int GetConpunWay { get; set; }
		/// <summary>
		/// 会员活动ID
		/// </summary>
		public string ActivityUseId { get; set; }
		/// <summary>
		/// 是否为次卡的购买获得的优惠券
		/// </summary>
		public int IsCardTicket { get; set; }
		/// <summary>
		/// 优惠券面值
		/// </summary>
		public decimal Quota { get; set; }
		/// <summary>
		/// 优惠券原始发行面值
		/// </summary>
		public decimal OriginalQuota { get; set; }
		/// <summary>
		/// 优惠券是否已赠送
		/// </summary>
		public int IsTransferred { get; set; }
		/// <summary>
		/// 过期日期 (yyyyMMdd): EndTime under the name the count orders read it by; a coupon with no end never expires
		/// </summary>
		public long OutDate { get { return EndTime == 0 ? long.MaxValue : EndTime; } }
	}
}
