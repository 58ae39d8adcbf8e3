using Luck.Server.DTO;
using Luck.Server.Filter;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// key-val模型-用于展示枚举列表
    /// </summary>
    public class BaseKeyVal
    {

        /// <summary>
        /// 显示键
        /// </summary>
        public string key { get; set; }
        /// <summary>
        /// 显示值
        /// </summary>
        public string val { get; set; }

    }

}
