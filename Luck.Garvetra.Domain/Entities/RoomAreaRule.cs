using System.Data.Common;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 区域规则中间表
    /// </summary>	
    public class RoomAreaRule
    {
        /// <summary>
        /// 区域ID
        /// </summary>
        public string area_id { get; set; }
        /// <summary>
        /// 计费规则ID
        /// </summary>
        public string rule_id { get; set; }
    }
}
