/*
 * Two plain classes. bossUserinfo links an openid to MasterId, CompCode, ShopID and CompID, all
 * held as strings. bossShopinfoDTO carries per-shop sales figures, also as strings.
 */
using Luck.Common.Core;

namespace Luck.Server.Domain.Entities
{
    /// <summary>
    /// 门店管理-门店列表
    /// </summary>
    public class bossUserinfo 
    {
        public string Id { get; set; }
         
        public string openid { get; set; } 
         
        public string MasterId { get; set; }
         
        public string CompCode { get; set; } 
         
        public string ShopID { get; set; } 
         
        /// <summary>
        /// CompID is a string here, while StaffQyUser types its CompID as int, so matching the two
        /// needs a conversion.
        /// </summary>
        public string CompID { get; set; }
    }

    /// <summary>
    /// Every amount and rate field is a string, so callers must parse values before doing
    /// arithmetic; the class stores them as given.
    /// </summary>
    public class bossShopinfoDTO
    {
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// 销售总额
        /// </summary>
        public string sumDiscountPrice { get; set; }
        /// <summary>
        /// 销售成本
        /// </summary>
        public string sumTotalMoney { get; set; }
        /// <summary>
        /// 销售毛利
        /// </summary>
        public string MaoliMoney { get; set; }
        /// <summary>
        /// 毛利率
        /// </summary>
        public string Maolilv { get; set; }
    }
}
