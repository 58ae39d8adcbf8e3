using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
	/// <summary>
	/// 优惠券列表(ConponInfo.cs)
	/// </summary>
	public class ConponInfo : GarvetraEntityBase
	{
		///<summary>
		/// 优惠券名称
		///</summary> 
		public string Title { get; set; }
		///<summary>
		/// 优惠券类别
		///</summary> 
		public int Category { get; set; }
		///<summary>
		/// 面额
		///</summary> 
		public int Quota { get; set; }
		///<summary>
		/// 使用方式
		///</summary> 
		public int UseType { get; set; }
		///<summary>
		/// 满多少可使用
		///</summary> 
		public decimal WithUseAmount { get; set; }
		///<summary>
		/// 优惠方式
		///</summary> 
		public int DiscountWay { get; set; }
		///<summary>
		/// 优惠值
		///</summary> 
		public decimal DiscountValue { get; set; }
		///<summary>
		/// 金额优惠起始值
		///</summary> 
		public decimal DiscountStartValue { get; set; }
		///<summary>
		/// 金额优惠结束值
		///</summary> 
		public decimal DiscountEndValue { get; set; }
		///<summary>
		/// 折扣油品类型
		///</summary> 
		public string DiscountGoodsCode { get; set; }
		///<summary>
		/// 优惠券生效方式
		///</summary> 
		public int ValidType { get; set; }
		///<summary>
		/// 有效期起始
		///</summary> 
		public long ValidStartTime { get; set; }
		///<summary>
		/// 有效期结束
		///</summary> 
		public long ValidEndTime { get; set; }
		///<summary>
		/// 有效天数
		///</summary> 
		public int ValidDays { get; set; }
		///<summary>
		/// 领取方式
		///</summary> 
		public int ReceiveMode { get; set; }
		///<summary>
		/// 领取积分数或所需金额数
		///</summary> 
		public decimal ReceiveCost { get; set; }
		///<summary>
		/// 是否限制领取总数量
		///</summary> 
		public int IsLimitReceiveTotal { get; set; }
		///<summary>
		/// 最多可领取多少张优惠卷
		///</summary> 
		public int LimitReceiveTotal { get; set; }
		///<summary>
		/// 是否限制使用
		///</summary> 
		public int IsLimitUse { get; set; }
		///<summary>
		/// 限制使用天数
		///</summary> 
		public int LimitUseDays { get; set; }
		///<summary>
		/// 限制使用次数
		///</summary> 
		public int LimitUseCount { get; set; }
		///<summary>
		/// 是否限制领取
		///</summary> 
		public int IsLimitReceive { get; set; }
		///<summary>
		/// 限制领取天数
		///</summary> 
		public int LimitReceiveDays { get; set; }
		///<summary>
		/// 限制领取次数
		///</summary> 
		public int LimitReceiveCount { get; set; }
		///<summary>
		/// 1不限制2指定油号
		///</summary> 
		public int LimitGoodsWay { get; set; }
		///<summary>
		/// 油品类型名称
		///</summary> 
		public string LimitGoods { get; set; }
		///<summary>
		/// 1不限门店2指定门店
		///</summary> 
		public int LimitShopWay { get; set; }
		///<summary>
		/// 指定门店名
		///</summary> 
		public string LimitShop { get; set; }
		///<summary>
		/// 1不限制时间2指定日期3指定时间
		///</summary> 
		public int LimitDateTimeWay { get; set; }
		///<summary>
		/// 指定时间
		///</summary> 
		public string LimitDateTime { get; set; }
		///<summary>
		/// 会员类型限制方式1不限制2指定
		///</summary> 
		public int LimitMemLevelWay { get; set; }
		///<summary>
		/// 会员类型(取值范围参见会员级别管理)
		///</summary> 
		public string LimitMemLevel { get; set; }
		///<summary>
		/// 是否允许同一笔账多次使用(0-不允许 1-允许)
		///</summary> 
		public int IsAllowManyTimesUse { get; set; }
		/// <summary>
		/// 是否允许在微信上显示
		/// </summary>
		public int IsAllowWechatShow { get; set; }
		///<summary>
		/// 其它信息
		///</summary> 
		public string Message { get; set; }
		///<summary>
		/// 确定发行的数量
		///</summary> 
		public int SendCount { get; set; }
		///<summary>
		/// 已经使用的数量
		///</summary> 
		public int UsedCount { get; set; }
		///<summary>
		/// 所属门店
		///</summary> 
		public string ShopID { get; set; }
		/// <summary>
		/// 门店是否需要同步(平台系统特用)
		/// </summary>

		public int IsNeedUpdate { get; set; }
		/// <summary>
		/// 是否转赠
		/// </summary>
		public int IsTransfer { get; set; }
		/// <summary>
		/// 兑换券类型，1优惠券码；2串码code兑换
		/// </summary>
		public int ExchangeType { get; set; }		
		/// <summary>
		/// The kind of bill the coupon may pay (13, 14: the count-card recharge checks them)
		/// </summary>
		public int BillType { get; set; }
	}
}
