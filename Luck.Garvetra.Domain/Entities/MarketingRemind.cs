using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
	/// <summary>
	/// Reminder rule. Each Is* flag enables its paired Give* reward. IsMessageRemind and
	/// IsWeChatRemind select which content template is used. RemindDays and RemindInfo are kept as
	/// strings, so any parsing of them happens outside this class.
	/// </summary>
	public class MarketingRemind : GarvetraEntityBase
	{
		/// <summary>
		/// 标题
		/// </summary>
		public string Title { get; set; }
		/// <summary>
		/// 自定义字段ID
		/// </summary>
		public string CustomFieldsID { get; set; }
		/// <summary>
		/// 提醒天数配置
		/// </summary>
		public string RemindDays { get; set; }
		/// <summary>
		/// 是否短信提醒
		/// </summary>
		public int IsMessageRemind { get; set; }
		/// <summary>
		/// 是否微信提醒
		/// </summary>
		public int IsWeChatRemind { get; set; }
		/// <summary>
		/// 短信提醒内容模板
		/// </summary>
		public string MessageRemindContent { get; set; }
		/// <summary>
		/// 微信提醒内容模板
		/// </summary>
		public string WeChatRemindContent { get; set; }
		/// <summary>
		/// 提醒方式
		/// </summary>
		public int RemindType { get; set; }
		/// <summary>
		/// 限制等级方式
		/// </summary>
		public int LimitLevelWay { get; set; }
		/// <summary>
		/// 限制等级
		/// </summary>
		public string LimitLevel { get; set; }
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
		/// 提醒时间
		/// </summary>
		public int RemindTime { get; set; }
		/// <summary>
		/// 提醒规则
		/// </summary>
		public string RemindInfo { get; set; }
	}
}
