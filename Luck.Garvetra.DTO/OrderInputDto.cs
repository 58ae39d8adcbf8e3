using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 计算员工提成的订单及其明细
    /// </summary>
    public class OrderInputDto : OrderBaseDto
    {
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 订单明细
        /// </summary>
        public List<ConsumeOrderDetailInputDto> Details { get; set; }
    }
}
