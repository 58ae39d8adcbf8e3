/*
 * Pairs a reservation order input with its deposit payments, holding the order as a property
 * rather than inheriting from it.
 */
using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 支付预约单入参
    /// </summary>
    public class PayReservationOrderInputDto
    {

        public ReservationOrderInfoInputDto Order { get; set; }

        public List<DepositPaymentDto> Payments { get; set; }
    }

}
