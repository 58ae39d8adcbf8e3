using System;

namespace Luck.Garvetra.Core.PageExcelOutput.DataSourceParame
{
    /// <summary>
    /// 标记可作为分页数据源导出Excel的类型
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class PageDataSourceExcelAttribute : Attribute
    {
    }
}
