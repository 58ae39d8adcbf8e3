using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Common.Extensions;
using Luck.Garvetra.DTO.Goods;
using Luck.Common.Core;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Barcode payment against a temporary order; AuthNo is the code scanned from the payer.
    /// </summary>
    public class ComboBarcodePayDto
    {
        /// <summary>
        /// 支付金额
        /// </summary>
        public decimal PayMoney { get; set; }
        /// <summary>
        /// 授权码
        /// </summary>
        public string AuthNo { get; set; }
        /// <summary>
        /// 临时订单主键
        /// </summary>
        public string OrderTempId { get; set; }
        /// <summary>
        /// 支付方式 
        /// </summary>
        public string PayType { get; set; }

    }
}
