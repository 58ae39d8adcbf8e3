using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// Device bound to a venue, with soft-delete fields declared by hand; DeleteTime stays null
    /// until deleted.
    /// </summary>
    public class VenueDeviceInfo
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 场馆ID
        /// </summary>
        public string VenueID { get; set; }

        /// <summary>
        /// 设备编号
        /// </summary>
        public string DeviceID { get; set; }

        /// <summary>
        /// 设备名称
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        /// 产品ID
        /// </summary>
        public string ProductID { get; set; }

        /// <summary>
        /// 产品名称
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// 设备在线
        /// </summary>
        public int DeviceOnline { get; set; }

        /// <summary>
        /// 设备状态
        /// </summary>
        public int DeviceStatus { get; set; }

        /// <summary>
        /// 创建用户ID
        /// </summary>
        public string CreateUid { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 是否删除：0否1是
        /// </summary>
        public int IsDelete { get; set; }

        /// <summary>
        /// 删除用户ID
        /// </summary>
        public string DeleteUid { get; set; }

        /// <summary>
        /// 删除时间
        /// </summary>
        public long? DeleteTime { get; set; }

        /// <summary>
        /// 所属商家
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 所属门店
        /// </summary>
        public string ShopID { get; set; }
    }
}
