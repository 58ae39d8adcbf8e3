using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 小程序-下单预估运费输入
    /// </summary>
    public class MpOrderFreightDto
    {
        /// <summary>
        /// 收货地址主键ID
        /// </summary>
        public string ConsigneeID { get; set; }

        /// <summary>
        /// 地址编码
        /// </summary>
        public string AreaCode { get; set; }

        /// <summary>
        /// 商品清单
        /// </summary>
        public List<MpOrderGoodsDto> GoodsList { get; set; }
    }

    /// <summary>
    /// 商品清单
    /// </summary>
    public class MpOrderGoodsDto
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// 商品数量
        /// </summary>
        public decimal GoodsNum { get; set; }
    }
}
