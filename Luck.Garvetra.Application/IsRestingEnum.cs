namespace Luck.Garvetra.Application
{
    /// <summary>IsResting of an order: 0 resting (open), 1 checked out.</summary>
    public enum IsRestingEnum
    {
        No = 0,
        Yes = 1
    }
}
