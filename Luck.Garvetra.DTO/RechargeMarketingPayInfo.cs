/*
 * Pairs an OrderLog entity with a TopUpOrder entity, holding domain entities directly rather than
 * DTOs.
 */
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.DTO
{
    public class RechargeMarketingPayInfo
    {
        /// <summary>
        /// 订单信息
        /// </summary>
        public OrderLog orderInfo { get; set; }

        /// <summary>
        /// 购次订单
        /// </summary>
        public TopUpOrder topUpOrder { get; set; }
    }
}
