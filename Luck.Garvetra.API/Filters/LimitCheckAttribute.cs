using System;


namespace Luck.Garvetra.API.Filters
{
    /// <summary>
    /// 限号验证特性类
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class LimitCheckAttribute : Attribute
    {
        
    }
}
