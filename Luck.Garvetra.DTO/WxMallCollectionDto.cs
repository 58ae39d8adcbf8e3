/*
 * Defines member favourites: a record with the goods name, prices and images, an input of MemID
 * and GoodsID, a MemID filter, and a delete request that lists Ids.
 */
using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    public class WxMallCollectionDto
    {
        public string Id { get; set; }

        public string MemID { get; set; }

        public string GoodsID { get; set; }

        public int CompID { get; set; }

        public string GoodsName { get; set; }

        public decimal Price { get; set; }

        public decimal Specials { get; set; }

        public string Images { get; set; }
    }

    public class WxMallCollectionInputDto
    {
        public string MemID { get; set; }

        public string GoodsID { get; set; }
    }

    public class WxMallCollectionFilterDto
    {
        public string MemID { get; set; }
    }

    public class WxMallCollectionDelDto
    {
        /// <summary>
        /// May be null or empty; nothing here requires an entry.
        /// </summary>
        public List<string> Ids { get; set; }
    }
}
