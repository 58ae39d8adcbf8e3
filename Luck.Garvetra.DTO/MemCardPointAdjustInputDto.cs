/*
 * Carries a point adjustment for one member: the record Id, an Index number, the decimal point
 * amount, a remark and the API version flag.
 */
using System;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 积分调整
    /// </summary>
    public class MemCardPointAdjustInputDto
    {
        public string Id { get; set; }
        public int Index { get; set; }
        public decimal Point { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// 0:初始化补偿
        /// 1:当前API版本调用
        /// </summary>
        public int APIVersionNumber { get; set; }
    }
}
