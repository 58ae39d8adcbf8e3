using System.Data.Common;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 包间区域
    /// </summary>	
    public class RoomRegionNew
    {
        /// <summary>
        /// 区域ID
        /// </summary>
        public string id { get; set; }
        /// <summary>
        /// 区域名称
        /// </summary>
        public string area_name { get; set; }
        /// <summary>
        /// 默认规则ID
        /// </summary>
        public string default_rule_id { get; set; }
        /// <summary>
        /// 其他规则|时段定价
        /// </summary>
        public string more_rules { get; set; }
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
        public int revision { get; set; }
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
