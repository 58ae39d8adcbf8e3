/*
 * The fields a member filled in on a card's activation form, as a list of name and value pairs.
 */
using System.Collections.Generic;

namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 会员卡激活时填写的资料
    /// </summary>
    public class WxCardUserFormDto
    {
        public List<WxCardUserFieldDto> common_field_list { get; set; }
    }
}
