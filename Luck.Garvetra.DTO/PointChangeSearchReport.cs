/*
 * Filters the point change report by long times, card, shop and point type, plus the
 * data-permission shop list as one string.
 */
namespace Luck.Garvetra.DTO
{
    public class PointChangeSearchReport
    {
        public long STime { get; set; }
        public long ETime { get; set; }
        public string CardId { get; set; }
        public string ShopId { get; set; }
        public string PointType { get; set; }

        /// <summary>
        /// 数据权限：门店ID集合
        /// </summary>
        public string dataLimitShopIdList { get; set; }
    }
}
