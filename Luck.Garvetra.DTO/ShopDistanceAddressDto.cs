using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 计算距离门店  valiadinput传参dot
    /// </summary>
    public class ShopDistanceAddressDto
    {
        /// <summary>
        /// 经度
        /// </summary>
        public decimal longitude { get; set; }
        /// <summary>
        /// 维度
        /// </summary>
        public decimal latitude { get; set; }

        /// <summary>
        /// 实时库存
        /// </summary>
        public int isInventory { get; set; }

        /// <summary>
        /// 门店
        /// </summary>
        public string shopName { get; set; }

        /// <summary>
        /// 商品清单
        /// </summary>
        public List<MpOrderPayGoodsDto> goodsList { get; set; }

        /// <summary>
        /// 页次
        /// </summary>
        public int Page { get; set; } = 1;
        /// <summary>
        /// 页容量
        /// </summary>
        public int Rows { get; set; } = 20;
    }
}
