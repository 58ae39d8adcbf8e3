namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 生成小程序码的参数
    /// </summary>
    public class CreateMpCodeInputDto
    {
        public string CompID { get; set; }
        public string AppID { get; set; }
        public string scene { get; set; }
        public string page { get; set; }
        /// <summary>
        /// width is an int, so a width that is never set reads as 0.
        /// </summary>
        public int width { get; set; }
    }
}
