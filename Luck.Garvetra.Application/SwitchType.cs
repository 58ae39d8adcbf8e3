namespace Luck.Garvetra.Application
{
    /// <summary>RevokeState as MemCardService.SaveMemCardInfo sets it: OFF (0) for an order that stands, ON (2) for the opening-balance top-up, which is never revoked.</summary>
    public enum SwitchType
    {
        OFF = 0,
        ON = 2
    }
}
