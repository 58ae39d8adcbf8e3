using System.Collections.Generic;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Common.Extensions;
using Luck.Garvetra.DTO.Goods;
using Luck.Common.Core;
namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 算价参数对象
    /// </summary>
    public class CalculateOilsConsumeBillDto
    { 
        /// <summary>
        /// 订单总数据
        /// </summary>
        public ConsumeOrderInputDto Order { get; set; }
        /// <summary>
        /// 油品订单详情
        /// </summary>
        public List<OilsOrderDetailInputDto> Details { get; set; }

        /// <summary>
        /// 优惠券信息
        /// </summary>
        public List<OrderUseConponDto> Conpons { get; set; }

        /// <summary>
        /// 加油站定制版本
        /// </summary>
        public int APIVersionNumber { get; set; }
    }
}
