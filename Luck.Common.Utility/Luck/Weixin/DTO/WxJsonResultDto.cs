namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 微信接口返回的 errmsg
    /// </summary>
    public class WxJsonResultDto
    {
        public string errmsg { get; set; }
    }
}
