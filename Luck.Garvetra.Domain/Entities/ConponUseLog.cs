using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
	/// <summary>
	/// 优惠券使用记录(ConponUseLog.cs)
	/// </summary>
	public class ConponUseLog : GarvetraCreateEntityBase
	{
		///<summary>
		/// 优惠券ID
		///</summary> 
		public string ConponID { get; set; }
		///<summary>
		/// 优惠券ID
		///</summary> 
		public string ConponSendID { get; set; }
		///<summary>
		/// 会员ID(如果充值先搜索会员,再获取里面的优惠卷进行使用的才需要保存会员ID)
		///</summary> 
		public string MemID { get; set; }
		///<summary>
		/// 订单号
		///</summary> 
		public string OrderID { get; set; }
		///<summary>
		/// 关联单据编码
		///</summary> 
		public string BillCode { get; set; }
		///<summary>
		/// 会员卡劵面值
		///</summary> 
		public decimal ConponQuota { get; set; }
		///<summary>
		/// 所属门店ID
		///</summary> 
		public string ShopID { get; set; }
	}
}
