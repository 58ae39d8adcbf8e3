namespace Luck.Garvetra.Application
{
    /// <summary>State of a card-ticket use log: 0 not used, 1 used.</summary>
    public enum CardTicketInState
    {
        NotUsed = 0
    }
}
