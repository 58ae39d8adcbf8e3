using System;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Log of an online payment order, tracking whether it has been processed (State) and when it
    /// was checked, queried, announced, placed and revoked.
    /// </summary>
    public class TodoOrderLog
    {
        /// <summary>
        /// 主键
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 公司编码
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// 公司名称
        /// </summary>
        public string CompCode { get; set; }
        /// <summary>
        /// 是否处理 0 未处理 1 处理成功 2 失败
        /// </summary>
        public int State { get; set; }
        /// <summary>
        /// 处理失败原因
        /// </summary>
        public string ErrorMsg { get; set; }
        /// <summary>
        /// [渠道号：值必需传：WeChat|Alipay|QyemaWeChat]]
        /// </summary>
        public string ChannelType { get; set; }
        /// <summary>
        /// 机构号
        /// </summary>
        public string OrgNo { get; set; }
        /// <summary>
        /// 商户号：联动传空
        /// </summary>
        public string MerchantNo { get; set; }
        /// <summary>
        /// 终端号：联动传空
        /// </summary>
        public string TerminalId { get; set; }
        /// <summary>
        /// 终端签名秘钥：联动传空
        /// </summary>
        public string SignKey { get; set; }
        /// <summary>
        /// 支付类型["Code":条码支付 ""：主扫支付Query：查询]
        /// </summary>
        public string PayType { get; set; }
        /// <summary>
        /// 支付金额
        /// </summary>
        public decimal Amount { get; set; }
        /// <summary>
        /// 线流水号
        /// </summary>
        public string OutTradeNo { get; set; }
        /// <summary>
        /// 支付日期 yyyyMMddHHmmss
        /// </summary>
        public Int64 PayTime { get; set; }
        /// <summary>
        /// 买家ID
        /// </summary>
        public string BuyerID { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 会员ID
        /// </summary>
        public string MasterID { get; set; }
        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }
        /// <summary>
        /// 订单类型 1计次消费 2现金下单 3微信点餐 4：智能设备
        /// </summary>
        public int OrderType { get; set; }
        /// <summary>
        /// 本地生成编码
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 来源:1:pos机 2.掌柜宝 3微信点餐[对应OrderType]
        /// </summary>
        public int Source { get; set; }
        /// <summary>
        /// 订单详情
        /// </summary>
        public string OrderInfoJson { get; set; }
        /// <summary>
        /// 外部订单关联用
        /// </summary>
        public Int64 CreateTime { get; set; }
        /// <summary>
        /// 对账时间
        /// </summary>
        public Int64 CheckTime { get; set; }
        /// <summary>
        /// 查询时间
        /// </summary>
        public Int64 QueryTime { get; set; }
        /// <summary>
        /// 语音提醒时间
        /// </summary>
        public Int64 SpeechTime { get; set; }
        /// <summary>
        /// 正式下单时间
        /// </summary>
        public Int64 OrderTime { get; set; }
        /// <summary>
        /// 撤销时间
        /// </summary>
        public Int64 RevokeTime { get; set; }
        /// <summary>
        /// 3.2新增-门店合作ID
        /// </summary>
        public string ShopMerchantCodeID { get; set; }

    }
}
