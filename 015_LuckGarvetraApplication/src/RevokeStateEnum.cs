namespace Luck.Garvetra.Application
{
    /// <summary>RevokeState of an order: 0 standing, 1 revoked.</summary>
    public enum RevokeStateEnum
    {
        NoRevoke = 0,
        None = 0,
        未作废 = 0,
        是 = 1
    }
}
