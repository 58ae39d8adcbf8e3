namespace Luck.Garvetra.Application
{
    /// <summary>
    /// IsOwnEqu of a self-pay code: 0 another vendor's device.
    /// </summary>
    public enum FuelDeviceEnum
    {
        Other = 0
    }
}
