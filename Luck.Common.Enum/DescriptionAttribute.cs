using System;

namespace Luck.Common.Enum
{
    /// <summary>
    /// 枚举描述
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class DescriptionAttribute : Attribute
    {
        /// <summary>
        ///  构造函数
        /// </summary>
        /// <param name="description">描述键</param>
        public DescriptionAttribute(string description)
        {
            // Only one DescriptionAttribute is allowed per target, so GetEnumMap needs to read
            // only the first one it finds.
            DescKey = description;
        }
        /// <summary>
        /// 获取或设置 描述键
        /// </summary>
        public string DescKey { get; set; }
    }
}
