/*
 * Defines the columns of a payment transaction export. Each property with a Description attribute
 * carries its Chinese column heading. Four more properties carry the Ignore attribute from
 * Luck.Common.Core instead.
 */
using Luck.Common.Core;
using System.ComponentModel;

namespace Luck.Garvetra.DTO
{
    public class PaymentTransactionRecordExportDto
    {

        [Description("订单编号")]
        public string OrderCode { get; set; }

        [Description("支付订单号")]
        public string FlowNo { get; set; }

        /// <summary>
        /// CientID is headed 商户号 (merchant number).
        /// </summary>
        [Description("商户号")]
        public string CientID { get; set; }

        [Description("门店名称")]
        public string ShopName { get; set; }

        /// <summary>
        /// The amount is a string, so it goes into the export as held.
        /// </summary>
        [Description("交易金额")]
        public string StrAmmount { get; set; }
        [Description("支付方式")]
        public string PayType { get; set; }

        [Description("手续费")]
        public string PayFee { get; set; }

        [Description("支付完成时间")]
        public string PayTime { get; set; }

        [Description("终端交易时间")]
        public string CreateTime { get; set; }

        /// <summary>
        /// The 支付状态 (payment status) column is filled from DetailErrorCode.
        /// </summary>
        [Description("支付状态")]
        public string DetailErrorCode { get; set; }
        /// <summary>
        /// ReturnCode, DescInfo, DetailErrorDesc and OperateType have no Description heading.
        /// </summary>
        [Ignore]
        public string ReturnCode { get; set; }
        [Ignore]
        public string DescInfo { get; set; }
        [Ignore]
        public string DetailErrorDesc { get; set; }
        [Ignore]
        public int OperateType { get; set; }



    }
}
