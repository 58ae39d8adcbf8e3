using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
	/// <summary>
	/// 活动表
	/// </summary>
	public class Activity : GarvetraEntityBase
	{
		/// <summary>
		/// 活动名称
		/// </summary>
		public string ActName { get; set; }
		/// <summary>
		/// 活动类型
		/// </summary>
		public int ActType { get; set; }
		///<summary>
		/// 会员账户类型 0不限制 1余额 2积分
		///</summary> 
		public int AccountType { get; set; }
		///<summary>
		/// 活动门槛
		///</summary> 
		public decimal LimitUsedAmount { get; set; }
		///<summary>
		/// 是否赠送余额
		///</summary> 
		public int IsGiveMoney { get; set; }
		///<summary>
		/// 赠送余额
		///</summary> 
		public decimal GiveMoney { get; set; }
		///<summary>
		/// 是否赠送积分
		///</summary> 
		public int IsGivePoint { get; set; }
		///<summary>
		/// 赠送积分
		///</summary> 
		public decimal GivePoint { get; set; }
		///<summary>
		/// 是否赠送优惠券
		///</summary> 
		public int IsGiveConpon { get; set; }
		///<summary>
		/// 赠送优惠券
		///</summary> 
		public string GiveConpon { get; set; }
		///<summary>
		/// 是否减免金额
		///</summary> 
		public int IsReduceAmount { get; set; }
		///<summary>
		/// 减免金额
		///</summary> 
		public decimal ReduceAmount { get; set; }
		///<summary>
		/// 是否赠送次卡
		///</summary> 
		public int IsGiveCountCombo { get; set; }
		///<summary>
		/// 赠送次卡
		///</summary> 
		public string GiveCountCombo { get; set; }
		///<summary>
		/// 活动有效期类型
		///</summary> 
		public int ValidType { get; set; }
		///<summary>
		/// 活动开始时间
		///</summary> 
		public long ValidStartTime { get; set; }
		///<summary>
		/// 活动结束时间
		///</summary> 
		public long ValidEndTime { get; set; }
		///<summary>
		/// 自定义时间
		///</summary> 
		public string ValidDays { get; set; }
		///<summary>
		/// 生日时间可参与控制
		///</summary> 
		public int BirthdayValidRule { get; set; }
		///<summary>
		/// 限制卡级方式 0不限制级别 1会员级别指定
		///</summary> 
		public int LimitLevelWay { get; set; }
		///<summary>
		/// 限制会员级别会员级别(取值范围参见会员级别管理)
		///</summary> 
		public string LimitLevel { get; set; }
		///<summary>
		/// 适用范围方式 0全部门店 1指定门店
		///</summary> 
		public int LimitShopWay { get; set; }
		///<summary>
		/// 限制门店 门店ID(取值范围参见门店管理)
		///</summary> 
		public string LimitShop { get; set; }
		///<summary>
		/// 是否启用
		///</summary> 
		public int IsEnable { get; set; }
		///<summary>
		/// 充值双倍0-关闭1-开启
		///</summary> 
		public int ActIsDouble { get; set; }
		///<summary>
		/// 充值双倍0-关闭1-开启
		///</summary> 
		public int SubIsDouble { get; set; }
		///<summary>
		/// 0-关闭1-开启
		///</summary> 
		public int PointIsDouble { get; set; }
		/// <summary>
		/// 油品类型0不限制1指定油号
		/// </summary>
		public int LimitOilWay { get; set; }
		/// <summary>
		/// 限制油号
		/// </summary>
		public string LimitOil { get; set; }
		/// <summary>
		/// 限制新旧卡方式0不限制1新2旧
		/// </summary>
		public int LimitNewLevelWay { get; set; }
		/// <summary>
		/// 限制新旧卡会员级别(取值范围参见会员级别管理)
		/// </summary>
		public string LimitNewLevel { get; set; }
		/// <summary>
		/// 奖励时间类型0按天1按月奖励
		/// </summary>
		public int AwardingWay { get; set; }
		/// <summary>
		/// 奖励时间点
		/// </summary>
		public decimal Awarding { get; set; }
		///<summary>
		/// 活动开始、结束日期 (yyyyMMdd): the days of ValidStartTime and ValidEndTime, as the count
		/// orders compare them; an activity with no end time never ends
		///</summary>
		public long ActStartDate { get { return ValidStartTime / 1000000; } }
		public long ActEndDate { get { return ValidEndTime == 0 ? long.MaxValue : ValidEndTime / 1000000; } }
	}
}
