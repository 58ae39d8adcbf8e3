using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 保存订单输入
    /// </summary>
    public class MpOrderPayDto
    {
        /// <summary>
        /// 用户小程序Openid
        /// </summary>
        public string OpenID { get; set; }

        /// <summary>
        /// 门店小程序appid
        /// </summary>
        public string AppID { get; set; }
        /// <summary>
        /// 商品清单
        /// </summary>
        public List<MpOrderPayGoodsDto> GoodsList { get; set; }
    }

    /// <summary>
    /// 重复提交接受参数
    /// </summary>
    public class PCOrderGoodsDtos
    {
        /// <summary>
        /// 商户ID
        /// </summary>
        public string ShopId { get; set; }

        /// <summary>
        /// 订单ID
        /// </summary>
        public string OrderId { get; set; }
        /// <summary>
        /// 商品清单
        /// </summary>
        public List<MpOrderPayGoodsDto> GoodsList { get; set; }
    }

    /// <summary>
    /// 商品配送信息
    /// </summary>
    public class MpOrderPayGoodsDto
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// 商品类型 0常规商品 1电子卡  
        /// </summary>
        public int GoodsType { set; get; }
        /// <summary>
        /// 商品编号
        /// </summary>
        public string GoodsCode { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// 商品数量（废弃，统一使用Number）
        /// </summary>
        public decimal GoodsNum { get; set; }
        /// <summary>
        /// 商品数量
        /// </summary>
        public decimal Number { get; set; }

        /// <summary>
        /// 商品主图
        /// </summary>
        public string Images { get; set; }

        /// <summary>
        /// 商品特价
        /// </summary>
        public decimal Specials { set; get; }

        /// <summary>
        /// 商品库存数量
        /// </summary>
        public decimal StockNum { set; get; }

        /// <summary>
        /// 商品规格的id
        /// </summary>
        public string SpecsID { set; get; }

        /// <summary>
        /// 商品规格名称
        /// </summary>
        public string SpecsName { set; get; }

        /// <summary>
        /// 商品计量单位
        /// </summary>
        public string MeasureUnit { set; get; }
        /// <summary>
        /// 兑换积分
        /// </summary>
        public decimal ExchangePoint { set; get; }
    }
}
