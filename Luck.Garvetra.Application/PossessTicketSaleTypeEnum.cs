namespace Luck.Garvetra.Application
{
    /// <summary>The ticket type a client prints with (TicketTypeEnum): 10 points adjustment.</summary>
    public enum PossessTicketSaleTypeEnum
    {
        积分调整 = 10
    }
}
