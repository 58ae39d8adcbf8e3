/*
 * One name and value pair from a member card's activation form.
 */
namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 会员卡激活表单中的一项
    /// </summary>
    public class WxCardUserFieldDto
    {
        public string name { get; set; }
        public string value { get; set; }
    }
}
