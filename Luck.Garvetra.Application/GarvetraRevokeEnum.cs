namespace Luck.Garvetra.Application
{
    /// <summary>RevokeState of an order: 0 standing, 1 revoked.</summary>
    public enum GarvetraRevokeEnum
    {
        Normal = 0,
        IsRevoke = 1
    }
}
