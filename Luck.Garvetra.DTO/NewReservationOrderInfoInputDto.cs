/*
 * Extends ReservationOrderInfoInputDto with a list of deposit payments.
 */
using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    public class NewReservationOrderInfoInputDto: ReservationOrderInfoInputDto
    {
        public List<DepositPaymentDto> Payments { get; set; }
    }
}
