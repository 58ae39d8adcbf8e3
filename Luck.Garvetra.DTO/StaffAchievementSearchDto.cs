/*
 * Holds filters for a staff achievement search: a long time range, ComissionType, staff and shop
 * IDs, and dataLimitShopIdList as one string.
 */
namespace Luck.Garvetra.DTO
{
    public class StaffAchievementSearchDto
    {
        public long StartTime { get; set; }

        public long EndTime { get; set; }

        public int ComissionType { get; set; }

        public string StaffId { get; set; }

        public string ShopId { get; set; }


        public string dataLimitShopIdList { get; set; }

    }
}
