using System;
using Microsoft.Office.Interop.Excel;

namespace Luck.Garvetra.Core.ExcelExport.Config
{
    /// <summary>
    /// 导出Excel的列设置：列名、列序、列宽、对齐方式，IfExport 为 0 时该属性不导出
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class ExcelExportAttribute : Attribute
    {
        /// <summary>
        /// 列名
        /// </summary>
        public string ColumnName { get; set; }

        /// <summary>
        /// 列序
        /// </summary>
        public int Sort { get; set; }

        /// <summary>
        /// 列宽（字符数）
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// 单元格水平对齐方式
        /// </summary>
        public XlHAlign CellType { get; set; } = XlHAlign.xlHAlignLeft;

        /// <summary>
        /// 是否导出：1 导出，0 不导出
        /// </summary>
        public int IfExport { get; set; } = 1;
    }
}
