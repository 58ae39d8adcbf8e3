/*
 * Flat row for one area keyed by area_id. Its snake_case names are used as they stand, and flags
 * such as is_open and is_hot are plain ints.
 */
namespace Luck.Server.Domain.Entities
{
    /// <summary>
    /// 地区信息
    /// </summary>
    public class Area
    {
        public int area_id { get; set; }
        /// <summary>
        /// area_pid is a bare int; no navigation property links it to another Area.
        /// </summary>
        public int area_pid { get; set; }
        public string area_name { get; set; }
        public int area_sort { get; set; }
        public string first_pinyin { get; set; }
        public int is_open { get; set; }
        public string area_url { get; set; }
        public string area_ip_desc { get; set; }
        public int area_type { get; set; }
        public int is_hot { get; set; }
    }
}
