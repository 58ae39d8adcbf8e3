using System;

namespace Luck.Garvetra.API.Filters
{
    /// <summary>
    /// 匿名访问特性类
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class AnonymousAttribute : Attribute
    {
    }
}
