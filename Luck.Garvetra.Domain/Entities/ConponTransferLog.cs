using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
	/// <summary>
	/// 优惠券转赠记录(ConponTransferLog.cs)
	/// </summary>
	public class ConponTransferLog : GarvetraCreateEntityBase
	{
		/// <summary>
		/// 会员ID
		/// </summary>
		public string MemID { get; set; }
		/// <summary>
		/// 优惠券ID
		/// </summary>
		public string ConponCode { get; set; }
		/// <summary>
		/// 优惠券ID
		/// </summary>
		public string ConponID { get; set; }
		///<summary>
		/// 流水表ID
		///</summary> 
		public string SendConponID { get; set; }
		/// <summary>
		/// 门店ID
		/// </summary>
		public string ShopID { get; set; }
		/// <summary>
		/// 使用会员ID
		/// </summary>
		public string ToMemID { get; set; }
	}
}
