using System.Collections.Generic;

namespace Luck.Garvetra.DTO.Report
{
    /// <summary>
    /// 商品分析分离显示销售的分析数据
    /// </summary>
    public class GoodClassDto
    {
        /// <summary>
        /// 商品销售量
        /// </summary>
        public List<GoodSalesVolume> goodSalesVolumes { get; set; }

        /// <summary>
        /// 商品营业额
        /// </summary>
        public List<GoodSell> goodSells { get; set; }

        /// <summary>
        /// 商品盈利
        /// </summary>
        public List<GoodProfit> goodProfits { get; set; }

        /// <summary>
        /// 商品顾客
        /// </summary>
        public ProductData productData { get; set; }
    }



    /// <summary>
    /// 商品销量前10
    /// </summary>
    public class GoodSalesVolume
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 商品编号
        /// </summary>
        public string GoodsCode { get; set; }

        /// <summary>
        /// 销售量
        /// </summary>
        public decimal Number { get; set; }

        /// <summary>
        /// 商品类型
        /// </summary>
        public int GoodsType { get; set; }

        /// <summary>
        /// 订单Id
        /// </summary>
        public string OrderID { get; set; }



        /// <summary>
        /// 销售额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 利润
        /// </summary>
        public decimal Profit { get; set; }
    }

    /// <summary>
    /// 商品销售额(相同的汇倍相加)
    /// </summary>
    public class GoodSell
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 商品编号
        /// </summary>
        public string GoodsCode { get; set; }

        /// <summary>
        /// 销售额
        /// </summary>
        public decimal TotalMoney { get; set; }

    }

    /// <summary>
    /// 商品利润(相同的汇倍相加)
    /// </summary>
    public class GoodProfit
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 商品编号
        /// </summary>
        public string GoodsCode { get; set; }

        /// <summary>
        /// 利润
        /// </summary>
        public decimal Profit { get; set; }
    }


    /// <summary>
    /// 商品分离显示销售额、数量、利润
    /// </summary>
    public class ProductData
    {
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 利润
        /// </summary>
        public decimal Profit { get; set; }

        /// <summary>
        /// 营业额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Number { get; set; }
    }

    /// <summary>
    /// 商品订单分析
    /// </summary>
    public class GoodsOrderAnalysisDto
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// 商品类型
        /// </summary>
        public int GoodsType { get; set; }

        /// <summary>
        /// 订单Id
        /// </summary>
        public string OrderID { get; set; }

        /// <summary>
        /// 销售额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 利润
        /// </summary>
        public decimal Profit { get; set; }
    }
}
