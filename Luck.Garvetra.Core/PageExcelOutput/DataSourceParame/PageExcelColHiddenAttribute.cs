using System;

namespace Luck.Garvetra.Core.PageExcelOutput.DataSourceParame
{
    /// <summary>
    /// 页面和导出中隐藏的列
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class PageExcelColHiddenAttribute : Attribute
    {
    }
}
