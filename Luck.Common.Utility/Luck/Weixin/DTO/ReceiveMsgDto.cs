namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 支付结果通知
    /// </summary>
    public class ReceiveMsgDto
    {
        /// <summary>
        /// Only terminal_time is mapped; other notification fields are not kept.
        /// </summary>
        public string terminal_time { get; set; }
    }
}
