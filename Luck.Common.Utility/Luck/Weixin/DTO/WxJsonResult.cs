/*
 * The common reply of the WeChat interfaces: errcode with errmsg, plus a status and a reason.
 */
namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 微信接口的通用返回
    /// </summary>
    public class WxJsonResult
    {
        public int errcode { get; set; }
        public string errmsg { get; set; }
        public int status { get; set; }
        public string reason { get; set; }
    }
}
