namespace Luck.Garvetra.Application
{
    /// <summary>RevokeState of an order: 0 standing, 1 revoked.</summary>
    public enum RevokeStateEnum
    {
        None = 0,
        NoRevoke = 0,
        Revoked = 1,
        // under the names the count and restaurant orders read it by
        未作废 = 0,
        是 = 1
    }
}
