namespace Luck.Common.Core
{
    /// <summary>A row of one company (tenant).</summary>
    public interface IMustHaveTenant
    {
        /// <summary>商户ID</summary>
        int CompID { get; set; }
    }
}
