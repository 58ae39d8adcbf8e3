namespace Luck.Garvetra.Application
{
    /// <summary>RevokeState of an order: 0 standing, 2 the opening-balance top-up of a new member, which is never revoked.</summary>
    public enum RevokeStateType
    {
        Normal = 0,
        NotRevocable = 2
    }
}
