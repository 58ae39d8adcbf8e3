using System;
using Luck.Server.Filter;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Core.ExcelExport.Config;
using Luck.Garvetra.Core.PageExcelOutput.DataSourceParame;

namespace Luck.Garvetra.DTO.WeChat
{
    /// <summary>
    /// 微信测试消息 数据传输对象
    /// </summary>
    public class PushWxOrderNoticeDto
    {
        /// <summary>
        /// 支付总金额
        /// </summary>
        public string PayMoney { get; set; }

        /// <summary>
        /// 商品描述
        /// </summary>
        public string GoodsInfo { get; set; }

        /// <summary>
        /// 付款单号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 付款状态
        /// </summary>
        public string PayState { get; set; }

        /// <summary>
        ///主账户Id 
        /// </summary>
        public string MasterId { get; set; }

        /// <summary>
        /// 模板Key
        /// </summary>
        public string TemplateKey { get; set; }

        /// <summary>
        /// 订单类型
        /// </summary>
        public int OrderType { get; set; }
    }
}
