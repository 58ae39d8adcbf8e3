namespace Luck.Common.Core
{
    public interface IHasDeleteTime
    {
        /// <summary>删除时间 yyyyMMddHHmmss, null while the row stands</summary>
        long? DeleteTime { get; set; }
    }
}
