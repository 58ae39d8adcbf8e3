using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
	/// <summary>
	/// 会员标签模块下的标签(MarketingMemTag.cs)
	/// </summary>
	public class MarketingMemTag : GarvetraEntityBase
	{
		/// <summary>
		/// 标签名称
		/// </summary>
		public string TagName { get; set; }
		/// <summary>
		/// 标签颜色
		/// </summary>
		public string TagColor { get; set; }
		/// <summary>
		/// 是否开启累计消费金额
		/// </summary>
		public byte IsCumulativeAmount { get; set; }
		/// <summary>
		/// 是否开启单笔消费金额
		/// </summary>
		public byte IsSingleAmount { get; set; }
		/// <summary>
		/// 是否开启累计充值金额
		/// </summary>
		public byte IsCumulativeRecharge { get; set; }
		/// <summary>
		/// 是否开启累计消费次数
		/// </summary>
		public byte IsCumulativeNumber { get; set; }
		/// <summary>
		/// 累计消费金额
		/// </summary>
		public decimal CumulativeAmount { get; set; }
		/// <summary>
		/// 单笔消费金额
		/// </summary>
		public decimal SingleAmount { get; set; }
		/// <summary>
		/// 累计充值金额
		/// </summary>
		public decimal CumulativeRecharge { get; set; }
		/// <summary>
		/// 累计消费次数
		/// </summary>
		public int CumulativeNumber { get; set; }
	}
}
