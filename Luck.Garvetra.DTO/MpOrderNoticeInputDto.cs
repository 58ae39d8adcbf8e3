namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Input for the order notification switches; each flag is an int rather than a bool.
    /// </summary>
    public class MpOrderNoticeInputDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 是否短信通知
        /// </summary>
        public int IsSMS { get; set; }
        /// <summary>
        /// 是否语音通知
        /// </summary>
        public int IsVoice { get; set; }
        /// <summary>
        /// 小程序推送通知
        /// </summary>
        public int IsProgram { get; set; }
    }
    /// <summary>
    /// Notification settings returned together with the user's name, mobile and shop.
    /// </summary>
    public class MpOrderNoticeOutputDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 是否短信通知
        /// </summary>
        public int IsSMS { get; set; }
        /// <summary>
        /// 是否语音通知
        /// </summary>
        public int IsVoice { get; set; }
        /// <summary>
        /// 小程序推送通知
        /// </summary>
        public int IsProgram { get; set; }
        /// <summary>
        /// 姓名
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 手机号
        /// </summary>
        public string Mobile { get; set; }
        /// <summary>
        /// 门店
        /// </summary>
        public string ShopName { get; set; }
    }
}
