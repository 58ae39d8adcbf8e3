namespace Luck.Garvetra.Application
{
    /// <summary>
    /// IsResting of a sales order: 1 once it has been settled.
    /// </summary>
    public enum IsResting
    {
        IsRestingY = 1
    }
}
