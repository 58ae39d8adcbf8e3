using System;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 小程序取消订单
    /// </summary>
    public class MpOrderStatusDto
    {
        /// <summary>
        /// 订单ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public Byte Status { get; set; }
    }
}
