namespace Luck.Garvetra.Application
{
    /// <summary>RevokeState of an order: 0 standing, 1 revoked, 2 the opening-balance top-up of a new member, which is never revoked.</summary>
    public enum RevokeState
    {
        Normal = 0,
        Revoked = 1,
        OperationalUse = 2
    }
}
