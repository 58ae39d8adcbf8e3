namespace Luck.Common.Core
{
    /// <summary>Records who revoked the document and when (EntityBase.Revoke).</summary>
    public interface IRevokeAudited : IHasRevokeTime
    {
        /// <summary>撤销员工ID</summary>
        string RevokeUid { get; set; }

        /// <summary>撤销状态 0:未撤销 1:已撤销</summary>
        int RevokeState { get; set; }
    }
}
