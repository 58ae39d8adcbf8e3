/*
 * Gives a property's column order for page display and export; Sort has only a getter, so the
 * constructor fixes it for good.
 */
using System;

namespace Luck.Garvetra.Core.PageExcelOutput.DataSourceParame
{
    /// <summary>
    /// 页面导出列的顺序
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class PageExcelColSortAttribute : Attribute
    {
        public PageExcelColSortAttribute(int sort)
        {
            Sort = sort;
        }

        /// <summary>
        /// 列序
        /// </summary>
        public int Sort { get; }
    }
}
