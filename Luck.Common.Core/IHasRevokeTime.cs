namespace Luck.Common.Core
{
    public interface IHasRevokeTime
    {
        /// <summary>撤销时间 yyyyMMddHHmmss, null until revoked</summary>
        long? RevokeTime { get; set; }
    }
}
