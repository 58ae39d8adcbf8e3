/*
 * A named venue area within a shop, with soft-delete, modify and create audit fields from
 * GarvetraEntityBase.
 */
using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
    public  class VenueRegion : GarvetraEntityBase
    {
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 场馆区域名称
        /// </summary>
        public string RegionName { get; set; }
    }
}
