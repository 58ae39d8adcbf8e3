/*
 * One swing-card log row for a shop: member card id, name and mobile, integer points, the time as
 * a string, and the operator name.
 */
namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 门店刷卡刷分记录
    /// </summary>
    public class ShopSwingCardLogDto
    {
        public string CardID { get; set; }
        public string CardName { get; set; }

        public string Mobile { get; set; }
        public int Point { get; set; }
        public string CreateTime { get; set; }
        public string UserName { get; set; }
    }
}
