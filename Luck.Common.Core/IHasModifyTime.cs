namespace Luck.Common.Core
{
    public interface IHasModifyTime
    {
        /// <summary>修改时间 yyyyMMddHHmmss, null until the first change</summary>
        long? ModifyTime { get; set; }
    }
}
