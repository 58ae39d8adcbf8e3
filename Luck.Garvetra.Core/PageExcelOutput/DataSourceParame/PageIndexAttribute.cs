/*
 * Marks where a property sits in a paged query's data source; Index has only a getter, so the
 * constructor fixes it for good.
 */
using System;

namespace Luck.Garvetra.Core.PageExcelOutput.DataSourceParame
{
    /// <summary>
    /// 分页查询数据源中该属性所在的位置
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class PageIndexAttribute : Attribute
    {
        public PageIndexAttribute(int index)
        {
            Index = index;
        }

        /// <summary>
        /// 位置
        /// </summary>
        public int Index { get; }
    }
}
