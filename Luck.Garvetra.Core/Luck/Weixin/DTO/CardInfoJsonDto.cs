/*
 * Holds a WeChat card's content: its type, set once by the constructor, plus the base and advanced
 * info parts.
 */
using Luck.Garvetra.Data.Enums.Server;

namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 创建微信卡券的卡券内容：类型与基本、高级信息
    /// </summary>
    public class CardInfoJsonDto
    {
        /// <summary>
        /// Only CardType is set here; both info parts stay null until the caller fills them.
        /// </summary>
        public CardInfoJsonDto(CardType cardType)
        {
            CardType = cardType;
        }

        public CardType CardType { get; set; }

        public CardBaseInfoDto base_info { get; set; }

        public CardAdvanceInfoDto advanced_info { get; set; }
    }
}
