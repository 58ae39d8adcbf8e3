namespace Luck.Garvetra.Core
{
    /// <summary>The kitchen print type the callers send: "0" on order submit, "1" for added dishes.</summary>
    public enum BackKitchenPrintType
    {
        OrderSubmit = 0,
        AddMenu = 1
    }
}
