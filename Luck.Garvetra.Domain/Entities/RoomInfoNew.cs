using System.Data.Common;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 包间信息
    /// </summary>	
    public class RoomInfoNew
    {
        /// <summary>
        /// 包间ID
        /// </summary>
        public string id { get; set; }
        /// <summary>
        /// 区域ID
        /// </summary>
        public string area_id { get; set; }
        /// <summary>
        /// 包间名称
        /// </summary>
        public string room_name { get; set; }
        /// <summary>
        /// 包间状态-1下架0空闲中1使用中2待清理3维修中4清理中
        /// </summary>
        public int room_status { get; set; }
        /// <summary>
        /// 占用时段
        /// </summary>
        public string occupy_timeslot { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string shop_id { get; set; }
        /// <summary>
        /// 租户ID
        /// </summary>
        public string compId { get; set; }
        /// <summary>
        /// 修改版本号
        /// </summary>
        public string revision { get; set; }
        /// <summary>
        /// 创建人唯一编号
        /// </summary>
        public string create_uid { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public long create_time { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        public string modify_uid { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        public long modify_time { get; set; }
        /// <summary>
        /// 删除状态标识0未删除1已删除
        /// </summary>
        public int is_delete { get; set; }
        /// <summary>
        /// 删除操作员
        /// </summary>
        public string delete_uid { get; set; }
        /// <summary>
        /// 删除时间
        /// </summary>
        public long delete_time { get; set; }
    }
}
