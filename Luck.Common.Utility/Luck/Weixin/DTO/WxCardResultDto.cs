namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 创建卡券的返回
    /// </summary>
    public class WxCardResultDto
    {
        public int errcode { get; set; }
        public string errmsg { get; set; }
        /// <summary>
        /// card_id is meaningful only when errcode is 0.
        /// </summary>
        public string card_id { get; set; }
    }
}
