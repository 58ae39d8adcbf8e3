/*
 * Exports DataTable contents to legacy .xls workbooks with NPOI and returns them as a stream, a
 * byte array or a file on disk. Each public export replaces the thread's workbook, adds one sheet,
 * then calls the helpers in a fixed order: an optional merged title row, one row of column labels,
 * then one row per DataTable row, with a row counter passed by ref so each helper starts where the
 * last one stopped. Columns come either as ColumnField entries, which read a named DataTable
 * column and format it by CellStyleType, or as plain labels, which read columns by position and
 * format them by label text. Every cell value is written as a string.
 */
using Luck.Common.Extensions;
using Newtonsoft.Json;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;


namespace Luck.Common.Utility
{
    /// <summary>
    /// 使用Npoi操作Excel
    /// </summary>
    public class ExcelUtil
    {

        /// <summary>
        /// 导出的文件类型声明
        /// </summary>
        public static string ContentType = "application/vnd.ms-excel";
        /// <summary>
        /// One workbook per thread, shared by the static methods on that thread; each public
        /// method starts by replacing it.
        /// </summary>
        [ThreadStatic]
        private static IWorkbook _WorkBook;        

        #region 操作Excel工作簿
        /// <summary>
        /// 初始化新工作簿
        /// </summary>
        private static void InitializeWorkbook()
        {
            // Always an HSSF (.xls) workbook, which is why the file overloads name their output
            // .xls; it replaces whatever workbook this thread held before.
            _WorkBook = new HSSFWorkbook();
        }

        /// <summary>
        /// 从临时路径中读取文件内容创建工作簿
        /// </summary>
        /// <param name="tempPath">文件临时路径</param>
        private static void InitializeWorkbook(string tempPath)
        {
            // The stream is disposed as soon as the workbook has been constructed from it.
            using (var fs = new FileStream(tempPath, FileMode.Open, FileAccess.Read))
            {
                // Only the exact lowercase suffix "xlsx" picks the XSSF reader, so a name such as
                // "a.XLSX", like any other name, goes to the HSSF reader.
                if (tempPath.EndsWith("xlsx"))
                {
                    _WorkBook = new XSSFWorkbook(fs, false);
                }
                else
                {
                    _WorkBook = new HSSFWorkbook(fs);
                }
            }
        }

        /// <summary>
        /// 单元格样式
        /// </summary>
        /// <param name="styleType">样式类型</param>
        /// <returns></returns>
        private static ICellStyle GetCellStyle(CellStyleType styleType)
        {
            // Each call adds a new style and three new fonts to the current workbook, so methods
            // that style many cells fetch a style once and reuse it.
            ICellStyle cellStyle = _WorkBook.CreateCellStyle();
            IFont font = _WorkBook.CreateFont();
            font.FontHeightInPoints = 20;//设置字体大小
            font.IsBold = true;//字体加粗

            IFont thFont = _WorkBook.CreateFont();
            thFont.FontHeightInPoints = 10;
            thFont.IsBold = true;//字体加粗

            IFont tdFont = _WorkBook.CreateFont();
            tdFont.FontHeightInPoints = 10;

            //设置各种类型单元格共同的属性
            cellStyle.Alignment = HorizontalAlignment.Center;//设置水平对齐
            cellStyle.VerticalAlignment = VerticalAlignment.Center;//设置垂直对齐
            cellStyle.WrapText = true;//自动换行


            // Header gets the 20-point bold font, TH a 25% grey solid fill with the 10-point bold
            // font, Date and DateTime custom formats, Money, Point and 百分比 builtin number formats;
            // any other type, Default, Sex and MemberState included, gets only the plain 10-point
            // font.
            switch (styleType)
            {
                case CellStyleType.Header:
                    thFont.IsBold = true;
                    cellStyle.SetFont(font);
                    break;
                case CellStyleType.TH:
                    cellStyle.FillForegroundColor = HSSFColor.Grey25Percent.Index;
                    cellStyle.FillPattern = FillPattern.SolidForeground;
                    cellStyle.SetFont(thFont);
                    break;
                case CellStyleType.Date:
                    cellStyle.DataFormat = _WorkBook.CreateDataFormat().GetFormat("yyyy/mm/dd");
                    cellStyle.SetFont(tdFont);
                    break;
                case CellStyleType.DateTime:
                    cellStyle.DataFormat = _WorkBook.CreateDataFormat().GetFormat("yyyy/mm/dd hh:mm:ss");
                    cellStyle.SetFont(tdFont);
                    break;               
                case CellStyleType.Money:
                    // Money and Point share the same two-decimal builtin format, so the two types
                    // look alike in the sheet.
                    cellStyle.DataFormat = HSSFDataFormat.GetBuiltinFormat("0.00");
                    cellStyle.SetFont(tdFont);
                    break;
                case CellStyleType.Point:
                    cellStyle.DataFormat = HSSFDataFormat.GetBuiltinFormat("0.00");
                    cellStyle.SetFont(tdFont);
                    break;
                case CellStyleType.百分比:
                    cellStyle.DataFormat = HSSFDataFormat.GetBuiltinFormat("0.00%");
                    cellStyle.SetFont(tdFont);
                    break;
                default:
                    cellStyle.SetFont(tdFont);
                    break;
            }
            return cellStyle;
        }
        #endregion

        #region 把表格数据输出到Excel
        #region Stream 数据流
        /// <summary>
        /// 把表格数据输出到Excel
        /// </summary>
        /// <param name="columns">导出到Excel文件中的列和列的数据绑定关系</param>
        /// <param name="dt">数据源</param>
        /// <param name="title">Excel表格标题</param>
        /// <param name="isShowHeader">是否显示表头</param>
        /// <returns>Excel数据流</returns>
        public static MemoryStream DataTableToXLS(DataTable dt, string title, List<ColumnField> columns, bool isShowHeader)
        {
            // The workbook and sheet are created before the column check, so a null or empty
            // column list throws only after the thread's workbook has already been replaced.
            InitializeWorkbook();
            ISheet sheet = String.IsNullOrEmpty(title) ? _WorkBook.CreateSheet() : _WorkBook.CreateSheet(title);

            //创建列
            if (columns == null || columns.Count == 0)
            {
                throw new Exception("参数错误");
            }

            // rowIndex travels by ref through the helpers, each writing at the current index and
            // then advancing it; without a title the labels land on row 0 and data starts at row
            // 1.
            int rowIndex = 0;//行索引

            //根据参数设置是否显示表格头
            if (isShowHeader)
            {
                // The title must be the first row written, because CreateTableHeader always merges
                // row 0.
                CreateTableHeader(title, sheet, columns.Count, ref rowIndex);
            }

            CreateTableTH(sheet, columns, ref rowIndex);
            GenerateTableData(dt, sheet, columns, ref rowIndex);
            // The caller receives the stream the workbook was written into and owns its disposal;
            // the workbook is not closed here.
            return WriteToMemoryStream();
        }

        /// <summary>
        /// 把表格数据输出到Excel
        /// </summary>
        /// <param name="columns">导出到Excel文件中的列和列的标题</param>
        /// <param name="dt">数据源</param>
        /// <param name="title">Excel表格标题</param>
        /// <param name="isShowHeader">是否显示表头</param>
        /// <returns>Excel数据</returns>
        public static byte[] DataTableToXLS(DataTable dt, string title, List<string> columns, bool isShowHeader)
        {
            // Same steps as the ColumnField overload, except labels are plain strings and cell
            // values are read from the DataTable by position.
            InitializeWorkbook();
            ISheet sheet = String.IsNullOrEmpty(title) ? _WorkBook.CreateSheet() : _WorkBook.CreateSheet(title);

            //创建列
            if (columns == null || columns.Count == 0)
            {
                throw new Exception("参数错误");
            }

            int rowIndex = 0;//行索引

            //根据参数设置是否显示表格头
            if (isShowHeader)
            {
                CreateTableHeader(title, sheet, columns.Count, ref rowIndex);
            }

            CreateTableTH(sheet, columns, ref rowIndex);
            GenerateTableData(dt, sheet, columns, ref rowIndex);
            // Serialises into a local buffer, copies the bytes out with ToArray, then closes the
            // thread's workbook; the field keeps referring to it until the next export replaces
            // it.
            byte[] retVal;
            using (MemoryStream ms = new MemoryStream())
            {
                _WorkBook.Write(ms, false);
                retVal = ms.ToArray();
                _WorkBook.Close();
            }
            return retVal;
        }
        #endregion

        #region 文件

        /// <summary>
        /// 把表格数据输出到Excel
        /// </summary>
        /// <param name="columns">导出到Excel文件中的列和列的数据绑定关系</param>
        /// <param name="dt">数据源</param>
        /// <param name="title">Excel表格标题</param>
        /// <param name="dir">要保存的文件夹</param>
        /// <param name="isShowHeader">是否显示表头</param>
        /// <returns>Excel文件路径</returns>
        public static string DataTableToXLS(DataTable dt, string title, List<ColumnField> columns, string dir, bool isShowHeader)
        {
            // The folder is created first, with any missing parents, so the FileStream opened
            // later has a place to write.
            InitializeDirectory(dir);
            // The file name is the tick count of the current local time.
            string fileName = DateTime.Now.Ticks.ToString();
            // A trailing backslash is added when absent, e.g. dir "D:\exports" gives
            // "D:\exports\<ticks>.xls"; the extension is always .xls to match the HSSF workbook.
            string fullPath = (dir.EndsWith("\\") ? dir : dir + "\\") + fileName + ".xls";
            InitializeWorkbook();
            ISheet sheet = String.IsNullOrEmpty(title) ? _WorkBook.CreateSheet() : _WorkBook.CreateSheet(title);

            //创建列
            if (columns == null || columns.Count == 0)
            {
                throw new Exception("参数错误");
            }

            int rowIndex = 0;//行索引

            //根据参数设置是否显示表格头
            if (isShowHeader)
            {
                CreateTableHeader(title, sheet, columns.Count, ref rowIndex);
            }

            CreateTableTH(sheet, columns, ref rowIndex);
            GenerateTableData(dt, sheet, columns, ref rowIndex);
            WriteToFileStream(fullPath);
            // Returns the full path of the written file, not just its name.
            return fullPath;
        }

        /// <summary>
        /// 把表格数据输出到Excel
        /// </summary>
        /// <param name="columns">导出到Excel文件中的列和列的标题</param>
        /// <param name="dt">数据源</param>
        /// <param name="title">Excel表格标题</param>
        /// <param name="dir">要保存的文件夹</param>
        /// <param name="isShowHeader">是否显示表头</param>
        /// <returns>Excel文件路径</returns>
        public static string DataTableToXLS(DataTable dt, string title, List<string> columns, string dir, bool isShowHeader)
        {
            // Same file flow as the ColumnField overload above, differing only in how the labels
            // and cells are produced.
            InitializeDirectory(dir);
            string fileName = DateTime.Now.Ticks.ToString();
            string fullPath = (dir.EndsWith("\\") ? dir : dir + "\\") + fileName + ".xls";
            InitializeWorkbook();
            ISheet sheet = String.IsNullOrEmpty(title) ? _WorkBook.CreateSheet() : _WorkBook.CreateSheet(title);

            //创建列
            if (columns == null || columns.Count == 0)
            {
                throw new Exception("参数错误");
            }

            int rowIndex = 0;//行索引

            //根据参数设置是否显示表格头
            if (isShowHeader)
            {
                CreateTableHeader(title, sheet, columns.Count, ref rowIndex);
            }

            CreateTableTH(sheet, columns, ref rowIndex);
            GenerateTableData(dt, sheet, columns, ref rowIndex);
            WriteToFileStream(fullPath);
            return fullPath;
        }
        #endregion

        #region 私有方法

        /// <summary>
        /// 写入表格数据到MemoryStream
        /// </summary>        
        /// <returns>memorystream</returns>
        private static MemoryStream WriteToMemoryStream()
        {
            MemoryStream ms = new MemoryStream();
            _WorkBook.Write(ms, false);
            return ms;
        }


        /// <summary>
        /// 文件夹的操作
        /// </summary>
        /// <param name="path">文件夹路径</param>
        private static void InitializeDirectory(string path)
        {
            // An existing folder is left untouched; otherwise the folder and any missing parent
            // folders are created.
            DirectoryInfo d = new DirectoryInfo(path);
            if (!d.Exists)
            {
                d.Create();
            }
        }

        /// <summary>
        /// 写入表格数据到指定文件
        /// </summary>
        /// <param name="filePath">文件路径（包含名字和扩展名）</param>
        private static void WriteToFileStream(string filePath)
        {
            // FileMode.Create replaces any existing file at filePath rather than appending to it.
            using (FileStream fs = new FileStream(filePath, FileMode.Create))
            {
                _WorkBook.Write(fs, false);
                fs.Close();
            }
        }

        /// <summary>
        /// 创建表格标题
        /// </summary>
        /// <param name="title">标题内容</param>
        /// <param name="sheet">Excel工作表</param>
        /// <param name="columnCount">列个数</param>
        /// <param name="rowIndex">行号</param>
        private static void CreateTableHeader(string title, ISheet sheet, int columnCount, ref int rowIndex)
        {
            IRow headerRow = sheet.CreateRow(rowIndex);
            // 25 points of row height leaves room for the 20-point title font.
            headerRow.HeightInPoints = 25;
            headerRow.CreateCell(0).SetCellValue(title);
            headerRow.GetCell(0).CellStyle = GetCellStyle(CellStyleType.Header);
            // Merges across every column, e.g. 5 columns merge cells 0 to 4; a single column
            // needs no merge.
            if (columnCount > 1)
            {
                sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, columnCount - 1));
            }
            // Advancing here puts the column labels on row 1 when a title is shown.
            rowIndex++;
        }

        /// <summary>
        /// 生成表头行，并应用表格头单元格样式
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="columns"></param>
        /// <param name="rowIndex"></param>
        private static void CreateTableTH(ISheet sheet, List<ColumnField> columns, ref int rowIndex)
        {
            IRow thr = sheet.CreateRow(rowIndex);
            thr.HeightInPoints = 20;
            // One TH style is built and shared by every label cell, adding a single style to the
            // workbook however many columns there are.
            ICellStyle thStyle = GetCellStyle(CellStyleType.TH);
            for (int i = 0; i < columns.Count; i++)
            {
                thr.CreateCell(i).SetCellValue(columns[i].ColumnName);
                thr.GetCell(i).CellStyle = thStyle;
                // Width is in 1/256 of a character, so 4608 makes every column 18 characters wide.
                sheet.SetColumnWidth(i, 4608);
            }
            // After this the next row written is the first data row.
            rowIndex++;
        }

        /// <summary>
        /// 生成表头行，并应用表格头单元格样式
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="columns"></param>
        /// <param name="rowIndex"></param>
        private static void CreateTableTH(ISheet sheet, List<string> columns, ref int rowIndex)
        {
            IRow thr = sheet.CreateRow(rowIndex);
            thr.HeightInPoints = 20;
            // Same as the ColumnField version, using each string itself as the label.
            ICellStyle thStyle = GetCellStyle(CellStyleType.TH);
            for (int i = 0; i < columns.Count; i++)
            {
                thr.CreateCell(i).SetCellValue(columns[i]);
                thr.GetCell(i).CellStyle = thStyle;
                sheet.SetColumnWidth(i, 4608);
            }
            rowIndex++;
        }

        /// <summary>
        /// 生成数据行
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="sheet"></param>
        /// <param name="columns"></param>
        /// <param name="rowIndex"></param>
        private static void GenerateTableData(DataTable dt, ISheet sheet, List<ColumnField> columns, ref int rowIndex)
        {

            // One Default style is shared by every data cell, so body cells get only the centred,
            // wrapped 10-point font; each column's StyleType changes the text, not the style.
            ICellStyle tdStyle = GetCellStyle(CellStyleType.Default);
            // A DataTable with no rows leaves just the title and label rows.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                GenerateTRowData(dt.Rows[i], sheet, columns, tdStyle, ref rowIndex);
            }
        }

        /// <summary>
        /// 生成数据行
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="sheet"></param>
        /// <param name="columns"></param>
        /// <param name="rowIndex"></param>
        private static void GenerateTableData(DataTable dt, ISheet sheet, List<string> columns, ref int rowIndex)
        {

            // Same loop as above; the string labels are passed through so each row can pick its
            // formatting by label text.
            ICellStyle tdStyle = GetCellStyle(CellStyleType.Default);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                GenerateTRowData(dt.Rows[i], sheet, columns, tdStyle, ref rowIndex);
            }
        }


        /// <summary>
        /// 生成一个表格行的数据，绑定数据源
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="sheet"></param>
        /// <param name="columns"></param>
        /// <param name="tdStyle"></param>
        /// <param name="rowIndex"></param>
        private static void GenerateTRowData(DataRow dr, ISheet sheet, List<ColumnField> columns, ICellStyle tdStyle, ref int rowIndex)
        {
            IRow tdr = sheet.CreateRow(rowIndex);            

            for (int i = 0; i < columns.Count; i++)
            {
                // The value is fetched by the DataTable column named in ColumnKey, so every
                // ColumnKey must exist in dt or the indexer throws; a DBNull field turns into an
                // empty string and skips all formatting.
                string value = dr[columns[i].ColumnKey].ToString();
                if (!String.IsNullOrEmpty(value))
                {
                    // Each conversion below throws on text it cannot parse, which stops the whole
                    // export partway.
                    switch (columns[i].StyleType)
                    {
                        case CellStyleType.Date:
                            value = Convert.ToDateTime(value).ToString("yyyy-MM-dd");
                            break;
                        case CellStyleType.DateTime:
                            value = Convert.ToDateTime(value).ToString("yyyy-MM-dd HH:mm:ss");
                            break;
                        case CellStyleType.Money:
                        case CellStyleType.Point:
                        case CellStyleType.百分比:
                            // The stored value must be a whole number; it goes through
                            // DivOneHundred and is printed with two decimals.
                            value = Convert.ToInt64(value).DivOneHundred().ToString("0.00");
                            break;
                        case CellStyleType.Sex:
                            value = CommonUtil.GetSexString(Convert.ToInt32(value));
                            break;
                        case CellStyleType.MemberState:
                            value = CommonUtil.GetMemberState(Convert.ToInt32(value));
                            break;
                        case CellStyleType.PassDate: //兑换有效期
                            // PassDate columns also read the row's IsPast column, which must
                            // exist; "0" replaces the date with fixed text, anything else formats
                            // the value as a full timestamp.
                            if (dr["IsPast"].ToString() == "0")
                            {
                                value = "永久有效";
                            }
                            else
                            {
                                value = Convert.ToDateTime(value).ToString("yyyy-MM-dd HH:mm:ss");                                
                            }
                            break;
                        case CellStyleType.GoodsType:
                            value = CommonUtil.GetGoodsType(value);
                            break;
                        default:
                            break;
                    }

                }
                else
                {
                    value = "";
                }
                // Cells are always set from a string, so numbers and dates reach the sheet as
                // text.
                tdr.CreateCell(i).SetCellValue(value);
                tdr.GetCell(i).CellStyle = tdStyle;
            }
            // Each call consumes exactly one sheet row.
            rowIndex++;
        }

        /// <summary>
        /// 生成一个表格行的数据，绑定数据源
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="sheet"></param>
        /// <param name="columns"></param>
        /// <param name="tdStyle"></param>
        /// <param name="rowIndex"></param>
        private static void GenerateTRowData(DataRow dr, ISheet sheet, List<string> columns, ICellStyle tdStyle, ref int rowIndex)
        {
            IRow tdr = sheet.CreateRow(rowIndex);

            for (int i = 0; i < columns.Count; i++)
            {
                // Reads the DataRow by position, so the i-th label must describe the i-th
                // DataTable column, and dt needs at least as many columns as there are labels.
                string value = dr[i].ToString();
                if (!String.IsNullOrEmpty(value))
                {
                    // Formatting is chosen by the exact label text, so only these labels get
                    // converted; any other column is copied as it is.
                    switch (columns[i])
                    {
                        case "创建时间":
                            // The value must parse as a whole number, which NumberToDate then
                            // turns into a date string.
                            value = Convert.ToInt64(value).ToString().NumberToDate("yyyy-MM-dd HH:mm:ss");
                            break;
                        case "兑换积分":
                        case "零售价格":
                        case "会员特价":
                        case "参考进价":
                            // For example "12.5" becomes "12.50"; text that is not a decimal
                            // throws.
                            value = Convert.ToDecimal(value).ToString("0.00");
                            break;
                        case "礼品类型":
                        case "商品类型":
                            value = CommonUtil.GetGoodsType(value);
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    value = "";
                }
                tdr.CreateCell(i).SetCellValue(value);
                tdr.GetCell(i).CellStyle = tdStyle;
            }
            rowIndex++;
        }

        /// <summary>
        /// 生成一个表格行的数据，每个单元格按列的样式类型应用样式
        /// </summary>
        /// <param name="dr">数据源表的一行</param>
        /// <param name="sheet">表sheet</param>
        /// <param name="columns">列和列的数据绑定关系</param>
        /// <param name="rowIndex">行号</param>
        private static void GenerateTRowData(DataRow dr, ISheet sheet, List<ColumnField> columns, ref int rowIndex)
        {
            // Same formatting as the first ColumnField overload, but each cell gets a style
            // matching its own column's StyleType instead of one shared style.
            IRow tdr = sheet.CreateRow(rowIndex);

            for (int i = 0; i < columns.Count; i++)
            {
                string value = dr[columns[i].ColumnKey].ToString();
                if (!String.IsNullOrEmpty(value))
                {
                    switch (columns[i].StyleType)
                    {
                        case CellStyleType.Date:
                            value = Convert.ToDateTime(value).ToString("yyyy-MM-dd");
                            break;
                        case CellStyleType.DateTime:
                            value = Convert.ToDateTime(value).ToString("yyyy-MM-dd HH:mm:ss");
                            break;
                        case CellStyleType.Money:
                        case CellStyleType.Point:
                        case CellStyleType.百分比:
                            value = Convert.ToInt64(value).DivOneHundred().ToString("0.00");
                            break;
                        case CellStyleType.Sex:
                            value = CommonUtil.GetSexString(Convert.ToInt32(value));
                            break;
                        case CellStyleType.MemberState:
                            value = CommonUtil.GetMemberState(Convert.ToInt32(value));
                            break;
                        case CellStyleType.PassDate: //兑换有效期
                            if (dr["IsPast"].ToString() == "0")
                            {
                                value = "永久有效";
                            }
                            else
                            {
                                value = Convert.ToDateTime(value).ToString("yyyy-MM-dd HH:mm:ss");
                                
                            }
                            break;
                        case CellStyleType.GoodsType:
                            value = CommonUtil.GetGoodsType(value);
                            break;
                        default:
                            break;
                    }

                }
                else
                {
                    value = "";
                }
                // GetCellStyle builds a fresh style per call, so 1,000 rows of 5 columns add 5,000
                // styles and 15,000 fonts to the workbook.
                ICellStyle tdStyle = GetCellStyle(columns[i].StyleType);
                tdr.CreateCell(i).SetCellValue(value);
                tdr.GetCell(i).CellStyle = tdStyle;
            }
            rowIndex++;
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// Pairs a column label with the DataTable column it reads and the CellStyleType that picks how
    /// its value is formatted and, in the per-cell row writer, how it is styled.
    /// </summary>
    public class ColumnField
    {
        /// <summary>
        /// Excel的列名
        /// </summary>
        public string ColumnName { get; set; }

        /// <summary>
        /// 数据源的列字段
        /// </summary>
        public string ColumnKey { get; set; }

        /// <summary>
        /// 样式类型
        /// </summary>
        public CellStyleType StyleType { get; set; }
    }

}
