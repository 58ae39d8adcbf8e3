using System.Collections.Generic;
using System.Linq;
using Luck.Garvetra.DTO;
using Luck.Server.Application;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 消费订单服务: the sales orders' reads and writes the checkout, the order pages and the
    /// order business call (new OrderLogService(context)).
    /// </summary>
    public partial class OrderLogService : BusinessService
    {
        public OrderLogService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
        }

        /// <summary>
        /// The payments of a sales order, each under its payment type's name (deleted types
        /// included, since an old order may carry one), in the order they were written.
        /// </summary>
        public List<OrderPayOutputDto> GetConsumeOrderPayments(string orderId)
        {
            var paymentTypes = new CustomPaymentTypeService(_WorkContext).AllPaymentList(true);
            return _OrderPaymentRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == orderId)
                .OrderBy(p => p.CreateTime)
                .Select(p => new OrderPayOutputDto
                {
                    PaymentCode = p.PaymentCode,
                    PaymentName = paymentTypes.Where(t => t.PaymentCode == p.PaymentCode).Select(t => t.PaymentName).FirstOrDefault() ?? p.PaymentCode,
                    PayAmount = p.PayAmount,
                    PayContent = p.PayContent
                }).ToList();
        }
    }
}
