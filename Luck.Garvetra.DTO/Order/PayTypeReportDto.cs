using System.ComponentModel;
using Luck.Common.Core;

namespace Luck.Garvetra.DTO.Order
{
    /// <summary>
    /// 支付方式统计搜索Dto
    /// </summary>
    public class PayTypeSearchDto
    {
        /// <summary>
        /// 开始时间
        /// </summary>
        public long STime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public long ETime { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
    }
    
    /// <summary>
    /// 支付方式统计Dto
    /// </summary>
    public class PayTypeReportDto
    {
        /// <summary>
        /// Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 门店名称
        /// </summary>
        [Description("门店")]
        public string ShopName { get; set; }
        
        /// <summary>
        /// 支付方式编码
        /// </summary>
        [Ignore]
        public string PayCode { get; set; }
        
        /// <summary>
        /// 支付方式
        /// </summary>
        [Description("支付方式")]
        public string PayName { get; set; }
        
        /// <summary>
        /// 线上会员充值
        /// </summary>
        [Ignore]
        public decimal OnTopup { get; set; }

        /// <summary>
        /// 线上会员充值
        /// </summary>
        [Description("线上会员充值")]
        public string OnTopupS { get; set; }
        
        /// <summary>
        /// 线下会员充值
        /// </summary>
        [Ignore]
        public decimal OffTopup { get; set; }

        /// <summary>
        /// 线下会员充值
        /// </summary>
        [Description("线下会员充值")]
        public string OffTopupS { get; set; }
        
        /// <summary>
        /// 会员充值合计
        /// </summary>
        [Ignore]
        public decimal SumTopup { get; set; }

        /// <summary>
        /// 会员充值合计
        /// </summary>
        [Description("会员充值合计")]
        public string SumTopupS { get; set; }
        
        /// <summary>
        /// 线上会员充次
        /// </summary>
        [Ignore]
        public decimal OnCount { get; set; }

        /// <summary>
        /// 线上会员充次
        /// </summary>
        [Description("线上会员充次")]
        public string OnCountS { get; set; }
        
        /// <summary>
        /// 线下会员充次
        /// </summary>
        [Ignore]
        public decimal OffCount { get; set; }

        /// <summary>
        /// 线下会员充次
        /// </summary>
        [Description("线下会员充次")]
        public string OffCountS { get; set; }
        
        /// <summary>
        /// 会员充次合计
        /// </summary>
        [Ignore]
        public decimal SumCount { get; set; }

        /// <summary>
        /// 会员充次合计
        /// </summary>
        [Description("会员充次合计")]
        public string SumCountS { get; set; }
        
        /// <summary>
        /// 线上快速消费
        /// </summary>
        [Ignore]
        public decimal OnQuick { get; set; }

        /// <summary>
        /// 线上快速消费
        /// </summary>
        [Description("线上快速消费")]
        public string OnQuickS { get; set; }
        
        /// <summary>
        /// 线下快速消费
        /// </summary>
        [Ignore]
        public decimal OffQuick { get; set; }

        /// <summary>
        /// 线下快速消费
        /// </summary>
        [Description("线下快速消费")]
        public string OffQuickS { get; set; }
        
        /// <summary>
        /// 快速消费合计
        /// </summary>
        [Ignore]
        public decimal SumQuick { get; set; }

        /// <summary>
        /// 快速消费合计
        /// </summary>
        [Description("快速消费合计")]
        public string SumQuickS { get; set; }
        
        /// <summary>
        /// 线上商品消费
        /// </summary>
        [Ignore]
        public decimal OnGoods { get; set; }

        /// <summary>
        /// 线上商品消费
        /// </summary>
        [Description("线上商品消费")]
        public string OnGoodsS { get; set; }
        
        /// <summary>
        /// 线下商品消费
        /// </summary>
        [Ignore]
        public decimal OffGoods { get; set; }

        /// <summary>
        /// 线下商品消费
        /// </summary>
        [Description("线下商品消费")]
        public string OffGoodsS { get; set; }
        
        /// <summary>
        /// 商品消费合计
        /// </summary>
        [Ignore]
        public decimal SumGoods { get; set; }

        /// <summary>
        /// 商品消费合计
        /// </summary>
        [Description("商品消费合计")]
        public string SumGoodsS { get; set; }
        
        /// <summary>
        /// 线下场地消费
        /// </summary>
        [Ignore]
        public decimal OffVenue { get; set; }

        /// <summary>
        /// 线下场地消费
        /// </summary>
        [Description("线下场地消费")]
        public string OffVenueS { get; set; }
        
        /// <summary>
        /// 线上油品消费
        /// </summary>
        [Ignore]
        public decimal OnOil { get; set; }

        /// <summary>
        /// 线上油品消费
        /// </summary>
        [Description("线上油品消费")]
        public string OnOilS { get; set; }
        
        /// <summary>
        /// 线下油品消费
        /// </summary>
        [Ignore]
        public decimal OffOil { get; set; }

        /// <summary>
        /// 线下油品消费
        /// </summary>
        [Description("线下油品消费")]
        public string OffOilS { get; set; }
        
        /// <summary>
        /// 油品消费合计
        /// </summary>
        [Ignore]
        public decimal SumOil { get; set; }

        /// <summary>
        /// 油品消费合计
        /// </summary>
        [Description("油品消费合计")]
        public string SumOilS { get; set; }
        
        /// <summary>
        /// 房台消费
        /// </summary>
        [Ignore]
        public decimal OffRoom { get; set; }

        /// <summary>
        /// 房台消费
        /// </summary>
        [Description("房台消费")]
        public string OffRoomS { get; set; }
        
        /// <summary>
        /// 线下售卡
        /// </summary>
        [Ignore]
        public decimal OffCard { get; set; }

        /// <summary>
        /// 线下售卡
        /// </summary>
        [Description("线下售卡")]
        public string OffCardS { get; set; }
        
        /// <summary>
        /// 线下延期
        /// </summary>
        [Ignore]
        public decimal OffDelay { get; set; }

        /// <summary>
        /// 线下延期
        /// </summary>
        [Description("线下延期")]
        public string OffDelayS { get; set; }
        
        /// <summary>
        /// 合计
        /// </summary>
        [Ignore]
        public decimal AllSum { get; set; }

        /// <summary>
        /// 合计
        /// </summary>
        [Description("合计")]
        public string AllSumS { get; set; }
    }
}
