using System.Data.Common;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 餐厅设备|打印机、挂码设备
    /// </summary>	
    public class RestaurantEquipment : GarvetraCreateEntityBase
    {
        /// <summary>
        /// 门店Id
        /// </summary>
        public string ShopId { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 分类|0|打印|1|挂码|2|播报设备
        /// </summary>
        public int Classify { get; set; }
        /// <summary>
        /// 设备编号
        /// </summary>
        public string Number { get; set; }
        /// <summary>
        /// 设备品牌标识
        /// </summary>
        public string Brand { get; set; }
        /// <summary>
        /// 0叫号，1营销
        /// </summary>
        public int VoiceType { get; set; }
        /// <summary>
        /// 纸张尺寸（0:58mm 1:80mm）
        /// </summary>
        public int TicketSize { get; set; }
    }
}
