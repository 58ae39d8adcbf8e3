namespace Luck.Garvetra.Application
{
    /// <summary>OrderFlag of a restaurant order: 2 a collective order (main order and add-ons).</summary>
    public enum OrderFlagEnums
    {
        Mixture = 2
    }
}
