using System;


namespace Luck.Garvetra.API.Filters
{
    /// <summary>
    /// 订单全局验证特性类
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class OrderCheckAttribute : Attribute
    {
    }
}
