namespace Luck.Garvetra.Application
{
    /// <summary>ActivityType of a card-ticket log: 1 birthday, 2 visit, 3 card opening, 5 coupon channel; 4 sent out by the merchant (a guess for the number left).</summary>
    public enum ActivityType
    {
        Diliver = 4
    }
}
