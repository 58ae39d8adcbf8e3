using Luck.Common.Core;

namespace Luck.Server.Domain.Entities
{
    /// <summary>
    /// Payment log record; one row per step of a payment, with LogType telling whether it was the
    /// initial request, a callback or a status query. Amounts and times are kept as strings, so
    /// they are not checked as numbers or dates when stored.
    /// </summary>
    public class QuickPayLog : EntityBase
    {
        /// <summary>
        /// 聚合支付类型
        /// </summary>
        public string PayType { get; set; }
        /// <summary>
        /// 终端号
        /// </summary>
        public string CientID { get; set; }
        /// <summary>
        /// 设备序列号
        /// </summary>
        public string TerminalSN { get; set; }
        /// <summary>
        /// 商户订单号
        /// </summary>
        public string OrderNum { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public string StrAmmount { get; set; }
        /// <summary>
        /// 条码或付款码
        /// </summary>
        public string PayCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string Subject { get; set; }
        /// <summary>
        /// 加盟商ID
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// 商家代码
        /// </summary>
        public string CompCode { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// 操作员ID
        /// </summary>
        public string MasterID { get; set; }
        /// <summary>
        /// 条码编号
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// 条码说明
        /// </summary>
        public string Desc { get; set; }
        /// <summary>
        /// 交易流水号
        /// </summary>
        public string FlowNo { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Note { get; set; }
        /// <summary>
        /// 卖家支付宝用户号
        /// </summary>
        public string SellerID { get; set; }
        /// <summary>
        /// 买家支付宝用户号
        /// </summary>
        public string BuyerID { get; set; }
        /// <summary>
        /// 买家支付宝账号
        /// </summary>
        public string BuyerName { get; set; }
        /// <summary>
        /// 交易金额
        /// </summary>
        public string Ammount { get; set; }
        /// <summary>
        /// 银行流水号
        /// </summary>
        public string ChannelFlowNo { get; set; }
        /// <summary>
        /// 返回结果码 10000：成功  20000：系统错误 30001：参数无效  40004：交易失败
        /// </summary>
        public string ReturnCode { get; set; }
        /// <summary>
        /// 支付宝交易的结果码
        /// </summary>
        public string ChannelResultCode { get; set; }
        /// <summary>
        /// 交易详情错误码
        /// </summary>
        public string DetailErrorCode { get; set; }
        /// <summary>
        /// 交易详情错误描述
        /// </summary>
        public string DetailErrorDesc { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreateTime { get; set; }
        /// <summary>
        /// 终端设备ID
        /// </summary>
        public string TerminalID { get; set; }

        /// <summary>
        /// Not documented; set per record beside PayType and not otherwise constrained by this
        /// class.
        /// </summary>
        public string ChannelType { get; set; }

        /// <summary>
        /// 支付时间
        /// </summary>
        public string PayTime { get; set; }

        /// <summary>
        /// 通知时间
        /// </summary>
        public string NotifyTime { get; set; }

        /// <summary>
        /// 回转时间
        /// </summary>
        public string QueryTime { get; set; }

        /// <summary>
        /// 通知方式 1：主动轮询 2：轮询失败，
        /// </summary>
        public int NotifyType { get; set; }
        /// <summary>
        /// 通知地址
        /// </summary>
        public string NotifyUrl { get; set; }
        /// <summary>
        /// 通知次数
        /// </summary>
        public int NotifyRemainder { get; set; }
        /// <summary>
        /// 日志类型 0：发起支付  1：回调通知 2：主动查询
        /// </summary>
        public int LogType { get; set; }
        /// <summary>
        /// 密钥
        /// </summary>
        public string SecretKey { get; set; }
        /// <summary>
        /// 机构号
        /// </summary>
        public string OrgNo { get; set; }

        /// <summary>
        /// 设备密钥
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// 单据ID
        /// </summary>
        public string OrderID { get; set; }
        /// <summary>
        ///  单据号	
        /// </summary>
        public string OrderCode { get; set; }
        /// <summary>
        /// 单据类型：1、销售 2、退款	 
        /// </summary>
        public int OrderType { get; set; }

        /// <summary>
        /// Fee and rate are strings like the amounts, so any arithmetic on them needs parsing first
        /// and must handle empty or malformed text.
        /// </summary>
        public string PayFee { get; set; }

        /// <summary>
        /// Stored as text; its scale (percent or fraction) is not fixed by this class.
        /// </summary>
        public string FeeRate { get; set; }

        /// <summary>
        /// 支付方式 1：微信/支付宝/银联 	2：手机|信用卡
        /// </summary>
        public int PayMode { get; set; }

        /// <summary>
        /// 操作方式   1：正扫 	2：反扫
        /// </summary>
        public int OperateType { get; set; }
    }
}
