using System.ComponentModel.DataAnnotations;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 包间信息
    /// </summary>	
    public class RoomInfo : GarvetraEntityBase
    {
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 包间名称
        /// </summary>
        public string RoomName { get; set; }
        /// <summary>
        /// 包间状态|-1下线中|0空闲中|1使用中|2待清理|3维修中|4清理中|5客满
        /// </summary>
        public int RoomStatus { get; set; }
        /// <summary>
        /// 所属区域
        /// </summary>
        public string RegionID { get; set; }
    }
}
