namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 小程序码线条颜色（RGB）
    /// </summary>
    public class GetWxaCodeUnlimitLineColorDto
    {
        /// <summary>
        /// Nothing here limits r, g or b to a byte range.
        /// </summary>
        public int r { get; set; }
        public int g { get; set; }
        public int b { get; set; }
    }
}
