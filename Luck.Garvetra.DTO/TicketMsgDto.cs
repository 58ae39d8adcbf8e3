/*
 * Groups a TicketBackKitchenTemplateConfig template with an order print record and its detail
 * print records.
 */
using System.Collections.Generic;
using Luck.Garvetra.Data;

namespace Luck.Garvetra.DTO
{
    public class TicketMsgDto
    {
        public TicketBackKitchenTemplateConfig template { get; set; }

        public OrderLogPrintOutputDto order { get; set; }

        public List<OrderDetailPrintOutputDto> details { get; set; }
    }

}
