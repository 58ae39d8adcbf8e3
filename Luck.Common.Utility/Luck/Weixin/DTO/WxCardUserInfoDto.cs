/*
 * The member card user data pulled from WeChat: the nickname, the sex and, in user_info, the
 * fields of the activation form.
 */
namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 拉取的会员卡用户信息（card/membercard/userinfo/get）
    /// </summary>
    public class WxCardUserInfoDto
    {
        public string nickname { get; set; }
        public string sex { get; set; }
        public WxCardUserFormDto user_info { get; set; }
    }
}
