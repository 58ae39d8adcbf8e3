/*
 * Requests a card change: the member record Id and the new card number.
 */
namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 会员换卡
    /// </summary>
    public class MemCardChangeCardInputDto
    {
        public string Id { get; set; }

        public string NewCard { get; set; }
    }
}
