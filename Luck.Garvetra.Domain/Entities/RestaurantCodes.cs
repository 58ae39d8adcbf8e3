using System.Data.Common;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 餐厅挂码表
    /// </summary>	
    public class RestaurantCodes : GarvetraCreateEntityBase
    {
        /// <summary>
        /// 门店Id
        /// </summary>
        public string ShopId { get; set; }
        /// <summary>
        /// 编码名称|例如:蓝色标识
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 编码|标识
        /// </summary>
        public string Number { get; set; }
        /// <summary>
        /// 标识二维码的路径
        /// </summary>
        public string Qrcode { get; set; }
        /// <summary>
        /// 0|堂食|1外卖
        /// </summary>
        public int Pattern { get; set; }
        /// <summary>
        /// 0|标准餐厅挂码
        /// </summary>
        public int Classify { get; set; }
    }
}
