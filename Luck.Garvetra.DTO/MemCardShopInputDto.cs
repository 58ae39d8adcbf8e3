/*
 * Identifies a member by both Id and CardID, with a shop name for the member's shop adjustment.
 */
namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 会员调整门店
    /// </summary>
    public class MemCardShopInputDto
    {
        public string Id { get; set; }
        public string CardID { get; set; }
        public string ShopName { get; set; }
    }
}
