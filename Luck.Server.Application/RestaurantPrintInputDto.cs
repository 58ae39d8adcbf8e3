using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Server.Domain;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Server.DTO;

namespace Luck.Server.Application
{
    /// <summary>
    /// 餐厅打印入参
    /// </summary>
    public class RestaurantPrintInputDto
    {
        /// <summary>
        /// 订单Id
        /// </summary>
        public string OrderID { get; set; }

        /// <summary>
        /// 打印类型
        /// </summary>
        public int PrintType { get; set; }

        /// <summary>
        /// 工作上下文
        /// </summary>
        public ChainWorkContext WorkContext { get; set; }
    }
}
