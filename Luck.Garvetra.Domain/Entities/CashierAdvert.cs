/*
 * Holds one advert record for the cashier's second screen, adding a title, type, sort value, file
 * URL and integer state to GarvetraEntityBase.
 */
using System.ComponentModel.DataAnnotations;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 副屏广告设置
    /// </summary>	
    public class CashierAdvert : GarvetraEntityBase
    {
        public string Title { set; get; }
        /// <summary>
        /// 类型|0图片
        /// </summary>
        public int AdvertType { set; get; }
        public int Sort { set; get; }
        public string FileUrl { set; get; }
        public int State { set; get; }
    }
}
