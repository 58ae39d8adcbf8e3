using System.Collections.Generic;

namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 卡券高级信息（card/create 的 advanced_info）
    /// </summary>
    public class CardAdvanceInfoDto
    {
        public AbstractClass Abstract { get; set; }
        /// <summary>
        /// Both properties start null; nothing here creates the list.
        /// </summary>
        public List<string> business_service { get; set; }
    }
}
