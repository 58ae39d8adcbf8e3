namespace Luck.Garvetra.Application
{
    /// <summary>RevokeState of an order (and OrderStatus of its payments): 0 standing.</summary>
    public enum RevokeEnum
    {
        Normal = 0,
        Revoke = 1
    }
}
