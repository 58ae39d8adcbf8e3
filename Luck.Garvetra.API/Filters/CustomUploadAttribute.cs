using System;

namespace Luck.Garvetra.API.Filters
{
    /// <summary>
    /// 使用自定义大附件上传的类
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class CustomUploadAttribute : Attribute
    {
    }
}
