namespace Luck.Common.Core
{
    /// <summary>Records who changed the row last and when (EntityBase.Modify).</summary>
    public interface IModifyAudited : IHasModifyTime
    {
        /// <summary>修改员工ID</summary>
        string ModifyUid { get; set; }
    }
}
