using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
	/// <summary>
	/// 会员刷卡赠送积分设置
	/// </summary>
	public class MemberSwingCardSetting : EntityBase<string>
	{
		/// <summary>
		/// 活动名称
		/// </summary>
		public string Title { get; set; }
		/// <summary>
		/// 活动有效期类型
		/// </summary>
		public int ValidType { get; set; }
		/// <summary>
		/// 活动开始时间
		/// </summary>
		public long ValidStartTime { get; set; }
		/// <summary>
		/// 活动结束时间
		/// </summary>
		public long ValidEndTime { get; set; }
		/// <summary>
		/// 刷卡赠送积分
		/// </summary>
		public int SwingCardPoint { get; set; }
		/// <summary>
		/// 每次获取积分的刷卡次数
		/// </summary>
		public int SwingTimes { get; set; }
		/// <summary>
		/// 间隔时间传-1代表不限制
		/// </summary>
		public int IntervalTime { get; set; }
        /// <summary>
        /// 限制类型方式 0不限制级别 1会员级别指定
        /// </summary>
		public int LimitLevelWay { get; set; }
        /// <summary>
        /// 会员级别
        /// </summary>
		public string LimitLevel { get; set; }
		/// <summary>
		/// 门店ID
		/// </summary>
		public string ShopID { get; set; }
		/// <summary>
		/// 公司编号
		/// </summary>
		public int CompID { get; set; }
		/// <summary>
		/// 是否删除
		/// </summary>
		public int IsDelete { get; set; }
		/// <summary>
		/// 创建人
		/// </summary>
		public string CreateUid { get; set; }
		/// <summary>
		/// 创建时间
		/// </summary>
		public long CreateTime { get; set; }
		/// <summary>
		/// 修改时间
		/// </summary>
		public long ModifyTime { get; set; }
		/// <summary>
		/// 修改人
		/// </summary>
		public string ModifyUid { get; set; }
		/// <summary>
		/// 删除时间
		/// </summary>
		public long DeleteTime { get; set; }
		/// <summary>
		/// 删除人
		/// </summary>
		public string DeleteUid { get; set; }
	}
}
