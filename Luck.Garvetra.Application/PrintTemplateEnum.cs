namespace Luck.Garvetra.Application
{
    /// <summary>The ticket type a client prints with (TicketTypeEnum): 11 member extension.</summary>
    public enum PrintTemplateEnum
    {
        会员延期 = 11
    }
}
