using Luck.Server.DTO;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 购物车列表输出模型
    /// </summary>
    public class MPShoppingCartDto
    {
        /// <summary>
        /// 主键ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 折扣
        /// </summary>
        public decimal Specials { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        public string SpecsName { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        public string CompName { get; set; }

        /// <summary>
        /// 商品主图
        /// </summary>
        public string Image { get; set; }

    }

    /// <summary>
    /// 购物车保存输入
    /// </summary>
    public class MPShoppingCartInputDto {
        /// <summary>
        /// 小程序APPid
        /// </summary>
        public string AppID { get; set; }

        /// <summary>
        /// 微信用户openid
        /// </summary>
        public string OpenID { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// 规格ID
        /// </summary>
        public string SpecsID { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public int Number { get; set; }
    }

    /// <summary>
    /// 购物车保存输入
    /// </summary>
    public class MPShoppingCartFilterDto
    {
        /// <summary>
        /// 购物车ID
        /// </summary>
        public string ShoppingCartID { get; set; }

        /// <summary>
        /// 小程序APPid
        /// </summary>
        public string AppID { get; set; }

        /// <summary>
        /// 微信用户openid
        /// </summary>
        public string OpenID { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public int Number { get; set; }
    }
}
