using System.Collections.Generic;

namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 回复图文消息。ArticleCount 与 Articles 须是前两个属性，生成 XML 时按位置读取
    /// </summary>
    public class Send_News : Send_Msg
    {
        public string ArticleCount { get; set; }
        public List<ResponseNews> Articles { get; set; }
    }
}
