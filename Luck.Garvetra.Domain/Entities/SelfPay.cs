using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
	/// <summary>
	/// Self-service payment terminal settings. EquipmentID only applies when IsOwnEqu is 1, and
	/// RelationOilGunIDs only when IsRelationOilGun is 1.
	/// </summary>
	public class SelfPay : GarvetraEntityBase
	{
		/// <summary>
		/// Bound staff user. Other staff users are listed in OtherUserID.
		/// </summary>
		public string UserID { get; set; }
		/// <summary>
		/// 二维码类型 0账户码 1微信支付宝固定码
		/// </summary>
		public int QRCodeType { get; set; }
		/// <summary>
		/// 是否开户小票 0关闭 1开启
		/// </summary>
		public int IsOpenTicket { get; set; }
		/// <summary>
		/// 控制器类型
		/// </summary>
		public int EquipmentType { get; set; }
		/// <summary>
		/// 是否为自有设备 0否 1是
		/// </summary>
		public int IsOwnEqu { get; set; }
		/// <summary>
		/// 自有设备ID
		/// </summary>
		public string EquipmentID { get; set; }
		/// <summary>
		/// 播报设备ID
		/// </summary>
		public string BroadcastEquipmentID { get; set; }
		/// <summary>
		/// 其他绑定员工ID
		/// </summary>
		public string OtherUserID { get; set; }
		/// <summary>
		/// 自助加油方式
		/// </summary>
		public int RefuelingMode { get; set; }
		/// <summary>
		/// 是否关联油枪 0否 1是
		/// </summary>
		public int IsRelationOilGun { get; set; }
		/// <summary>
		/// 关联油枪ID
		/// </summary>
		public string RelationOilGunIDs { get; set; }
	}
}
