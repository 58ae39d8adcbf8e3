namespace Luck.Garvetra.Application
{
    /// <summary>
    /// IsResting of an order: 1 settled.
    /// </summary>
    public enum OrderRestingEnum
    {
        Carded = 1
    }
}
