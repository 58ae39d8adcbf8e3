/*
 * Carries a temporary online payment request: amount, auth code, instalment count as a string,
 * order type, member ID and device info.
 */
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Common.Extensions;
using Luck.Garvetra.DTO.Goods;
using Luck.Common.Core;

namespace Luck.Garvetra.DTO
{
    public class OnlinePayTempOrderDto
    {
        /// <summary>
        /// 分期数
        /// </summary>
        public string FenQiNum { get; set; }
        /// <summary>
        /// 支付金额
        /// </summary>
        public decimal PayMoney { get; set; }
        /// <summary>
        /// 授权码
        /// </summary>
        public string AuthNo { get; set; }
        /// <summary>
        /// 订单类型：0普通带入，1无单购卡
        /// </summary>
        public int OrderType { get; set; }

        /// <summary>
        /// Typed only as object, so the receiving code casts or re-reads its contents.
        /// </summary>
        public object Data { get; set; }
        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }

        public string deviceInfo { get; set; }

    }
}
