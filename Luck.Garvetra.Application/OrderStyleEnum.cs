namespace Luck.Garvetra.Application
{
    /// <summary>OrderType of a top-up's activity log, payment and order task: 11 (OrderTypeEnum.TopUp).</summary>
    public enum OrderStyleEnum
    {
        TopUp = 11
    }
}
