namespace Luck.Common.Core
{
    /// <summary>Records who deleted the row and when (EntityBase.Remove).</summary>
    public interface IDeleteAudited : IHasDeleteTime, ISoftDelete
    {
        /// <summary>删除人编号</summary>
        string DeleteUid { get; set; }
    }
}
