using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
	/// <summary>
	/// 会员等级(MemberLevel.cs)
	/// </summary>
	public class MemberLevel : GarvetraEntityBase
	{
		///<summary>
		/// 级别名称
		///</summary> 
		public string LevelName { get; set; }
		///<summary>
		/// 升级条件
		///</summary> 
		public decimal StartValue { get; set; }
		///<summary>
		/// 积分百分比
		///</summary> 
		public decimal PointPercent { get; set; }
		///<summary>
		/// 积分规则
		///</summary> 
		public string PointInfo { get; set; }
		///<summary>
		/// 优惠折扣
		///</summary> 
		public decimal DiscountPercent { get; set; }
		///<summary>
		/// 分类折扣
		///</summary> 
		public string ClassDiscountRules { get; set; }
		///<summary>
		/// 开通方式
		///</summary> 
		public string StartCount { get; set; }
		///<summary>
		/// 赠送计时卡
		///</summary> 
		public int TimeCardQty { get; set; }
		///<summary>
		/// 备注
		///</summary> 
		public string Remark { get; set; }
		///<summary>
		/// 储值金额
		///</summary> 
		public decimal SaleMoney { get; set; }
		///<summary>
		/// 充值规则
		///</summary> 
		public string TopUpRules { get; set; }
		///<summary>
		/// 固定金额(会员到期时间控制使用)
		///</summary> 
		public decimal FixedAmount { get; set; }
		/// <summary>
		/// 默认级别
		/// </summary>
		public int IsDefault { get; set; }
		/// <summary>
		/// 是否线上默认级别
		/// </summary>
		public int IsOnlineDefault { get; set; }
		/// <summary>
		/// 是否享受会员价
		/// </summary>
		public int IsEnjoyMemberPrice { get; set; }
		/// <summary>
		/// 设置可参与门店
		/// </summary>
		public string Shops { get; set; }
		/// <summary>
		/// 会员级别标识
		/// </summary>
		public string LevelIdentifying { get; set; }
	}
}
