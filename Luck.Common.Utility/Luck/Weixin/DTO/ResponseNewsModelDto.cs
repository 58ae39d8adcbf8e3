namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 上传素材的返回
    /// </summary>
    public class ResponseNewsModelDto
    {
        /// <summary>
        /// Both values come back from the upload; either one may be null.
        /// </summary>
        public string media_id { get; set; }
        public string url { get; set; }
    }
}
