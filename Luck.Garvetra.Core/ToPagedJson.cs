namespace Luck.Garvetra.Core
{
    /// <summary>
    /// 分页业务的返回单位
    /// </summary>
    public class ToPagedJson
    {
        /// <summary>
        /// 总数量
        /// </summary>
        public int total { get; set; }

        /// <summary>
        /// 数据集合
        /// </summary>
        public object data { get; set; }
    }
}
