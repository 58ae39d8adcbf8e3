namespace Luck.Garvetra.Application
{
    /// <summary>
    /// PrintState of a back-kitchen print log: 0 printed and 1 failed as the entity notes, notprint
    /// the log written before the printer has been reached.
    /// </summary>
    public enum RestaurantBackKitchenPrintState
    {
        notprint = 2
    }
}
