namespace Luck.Garvetra.Application
{
    /// <summary>
    /// The order a client prints a ticket for: the id of the order and its ticket type (the
    /// reply the point adjustment gives clients that print for themselves).
    /// </summary>
    public class PrintTicketOrder<TId, TType>
    {
        public PrintTicketOrder(TId orderid, TType ordertype)
        {
            this.orderid = orderid;
            this.ordertype = ordertype;
        }

        public TId orderid { get; set; }
        public TType ordertype { get; set; }
    }
}
