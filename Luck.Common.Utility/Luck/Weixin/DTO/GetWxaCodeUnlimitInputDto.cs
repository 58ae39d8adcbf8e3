namespace Luck.Weixin.DTO
{
    /// <summary>
    /// getwxacodeunlimit 接口的请求体
    /// </summary>
    public class GetWxaCodeUnlimitInputDto
    {
        public string scene { get; set; }
        public string page { get; set; }
        public int width { get; set; }
        /// <summary>
        /// Being bool, auto_color and is_hyaline are false when not set; line_color starts null.
        /// </summary>
        public bool auto_color { get; set; }
        public GetWxaCodeUnlimitLineColorDto line_color { get; set; }
        public bool is_hyaline { get; set; }
    }
}
