using System;
using System.Linq;

namespace Luck.Common.Core
{
    /// <summary>
    /// 转换属性时忽略
    /// 
    ///  EntityFramework中新增属性被识别为表字段,[NotMapped]特性
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class IgnoreAttribute : Attribute
    {
    }
}
