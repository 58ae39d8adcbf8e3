/*
 * Builds .xls spreadsheets with NPOI (and, from templates, workbooks of either Excel format) and
 * reads spreadsheets back through OleDb. Every export first replaces the thread's shared workbook,
 * through InitializeWorkbook or a direct assignment. It then creates sheets, optional merged title
 * rows through SetHeader, a column header row and data rows, and finally writes that same workbook
 * to a MemoryStream or to a FileStream under a caller-supplied directory. Row writers such as
 * GenerateData, GenerateTableData and GenerateMainData turn some column names into display text
 * through NumberToDate and CommonUtil lookups, and write all other values as strings. Because
 * these helpers read the shared field, they must run after an initialize call on the same thread
 * and before the next one. ToReadOnlyTable goes the other way and loads the first whole sheet of a
 * file into a DataTable, and UpdateDataTable patches cells from an error list.
 */
using System;
using System.Collections.Generic;
using Luck.Common.Enum;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO;
using System.Web;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using Luck.Common.Extensions;
using System.Linq;

namespace Luck.Common.Utility
{
    /// <summary>
    /// Static helpers that build NPOI workbooks from readers and tables and write them to a
    /// MemoryStream or to a timestamped file under a given directory. Each thread keeps its own
    /// static workbook, so exports running at the same time on different threads stay apart.
    /// </summary>
    public class XlsUtil
    {
        /// <summary>
        /// Shared by every method on the same thread. InitializeWorkbook replaces it at the start
        /// of each export, and the write helpers read whatever workbook that thread set last.
        /// </summary>
        [ThreadStatic]
        static IWorkbook hssfworkbook = null;
        #region OleDateToString
        /// <summary>
        /// 时间转换
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string ToDate(object obj)
        {
            // Reads obj as an OLE Automation date serial and formats only its day part as
            // yyyy-MM-dd, so a serial such as 45000.75 loses its time of day. Any failure in the
            // conversion, such as a non-numeric string or a serial outside the range FromOADate
            // accepts, falls to the catch and returns obj's own text. A null obj converts to 0 and
            // so yields the base day of that calendar instead of reaching the catch.
            try
            {
                return DateTime.FromOADate(Convert.ToDouble(obj)).ToString("yyyy-MM-dd");
            }
            catch (Exception)
            {
                return obj.ToString();
            }
        }
        #endregion


        #region 根据错误列表更新DataTable
        /// <summary>
        /// 根据错误列表更新DataTable
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="errorList"></param>
        /// <returns></returns>
        public static DataTable UpdateDataTable(DataTable dt, List<ErrorRow> errorList, int beginRow = 4)
        {
            // Writes each error cell's value back into dt in place and returns the same table.
            // ErrorRow.row is taken as 1-based and each col's c as a 0-based column index: an item
            // with row 5 holding a col with c 2 and v "abc" sets dt.Rows[4][2] to "abc". A later
            // entry for the same cell overwrites an earlier one, and an index outside dt throws
            // from the DataTable indexers.
            foreach (var item in errorList)
            {
                foreach (var x in item.cols)
                {

                    int row = (item.row - 1);
                    int col = x.c;
                    dt.Rows[row][col] = x.v;
                }
            }
            return dt;
        }
        #endregion
        /// <summary>
        /// Exports a reader into a single sheet named title. Column names go on row 0, and
        /// GenerateData writes one row per record from row 1, reading only the first columns.Length
        /// fields of each record. The result is the stream the thread's workbook was written into;
        /// nothing is saved to disk.
        /// </summary>
        public static MemoryStream DataReader2Xls(SqlDataReader dr, string title, string[] columns)
        {
            InitializeWorkbook();
            ISheet sheet1 = hssfworkbook.CreateSheet(title);

            // The check runs after the workbook and sheet are created, so a null or empty columns
            // array throws only after the thread's previous workbook has already been replaced.
            if (columns == null || columns.Length == 0) { throw new Exception("参数错误"); }

            IRow headerRow = sheet1.CreateRow(0);
            for (int i = 0; i < columns.Length; i++)
            {
                headerRow.CreateCell(i).SetCellValue(columns[i]);
            }

            // With an empty reader the workbook still holds the header row, so the caller gets a
            // sheet with column names and no data.
            if (dr.HasRows)
            {
                GenerateData(dr, sheet1, columns.Length);
            }

            return WriteToStream();
        }
        /// <summary>
        /// Same as the titled overload except for the sheet name, which is the current time
        /// formatted as yyyyMMddHHmmssffff.
        /// </summary>
        public static MemoryStream DataReader2Xls(SqlDataReader dr, string[] columns)
        {
            // Assigning the field directly has the same effect as InitializeWorkbook(): the
            // thread's workbook becomes a new empty .xls workbook.
            hssfworkbook = new HSSFWorkbook();
            ISheet sheet1 = hssfworkbook.CreateSheet(DateTime.Now.ToString("yyyyMMddHHmmssffff"));

            if (columns == null || columns.Length == 0) { throw new Exception("参数错误"); }

            IRow headerRow = sheet1.CreateRow(0);
            for (int i = 0; i < columns.Length; i++)
            {
                headerRow.CreateCell(i).SetCellValue(columns[i]);
            }

            if (dr.HasRows)
            {
                GenerateData(dr, sheet1, columns.Length);
            }

            return WriteToStream();
        }

        /// <summary>
        /// Writes one sheet row per remaining record of dr, starting at row i and moving down one
        /// row per record; the caller passes the first row below its header. It reads fields by
        /// position 0 to length-1, so length must not exceed the reader's field count. Only fields
        /// whose reader column name is a time column or PayType are converted.
        /// </summary>
        private static void GenerateData(SqlDataReader dr, ISheet sheet1, int length, int i = 1)
        {
            while (dr.Read())
            {
                IRow dataRow = sheet1.CreateRow(i);
                for (int j = 0; j < length; j++)
                {
                    // The conversion is chosen by the reader's column name, not by the header text
                    // in columns, so a renamed header does not change how a field is written.
                    switch (dr.GetName(j))
                    {
                        case "CreateTime":
                        case "StartTime":
                        case "EndTime":
                            // Empty or "0" time values are written as their raw text and are not
                            // passed to NumberToDate, so a time column holding 0 shows 0 in the
                            // sheet.
                            if (string.IsNullOrEmpty(dr[j].ToString()) || (dr[j].ToString() == "0"))
                            {
                                dataRow.CreateCell(j).SetCellValue(dr[j].ToString());
                            }
                            else
                            {
                                dataRow.CreateCell(j).SetCellValue(dr[j].ToString().NumberToDate());
                            }
                            // Inside the switch, continue moves on to the next column. This skips
                            // the generic write below, which would otherwise create the same cell
                            // again with the unconverted value.
                            continue;
                        case "PayType":
                            dataRow.CreateCell(j).SetCellValue(CommonUtil.GetPayType(dr[j].ToString()));
                            continue;
                    }
                    // Every column name not matched above ends here and is written as its ToString
                    // text; a DBNull field becomes an empty string.
                    dataRow.CreateCell(j).SetCellValue(dr[j].ToString());
                }
                i++;
            }
        }

        /// <summary>
        /// Writes the rows of dt starting at sheet row index, and rolls over to a new sheet each
        /// time the row counter reaches 65000, writing the columns header on row 0 of each new
        /// sheet. Values are read by position, so columns must not be longer than dt.Columns. The
        /// name that decides each conversion comes from dt's column, not from the columns array.
        /// </summary>
        private static void GenerateTableData(DataTable dt, ISheet sheet1, string[] columns, int index = 0)
        {
            var k = index;
            for (var i = 0; i < dt.Rows.Count; i++)
            {
                // Trace with index 3: rows go to 3, 4, … 64999 on sheet1. At the next row k is
                // 65000 and drops to 0, a new sheet gets the header on row 0, and that data row
                // lands on row 1.
                if (k >= 65000) { k = 0; }
                // A caller that passes index 0 also enters here on the first row, so its data
                // starts on a new unnamed sheet instead of the sheet it passed in.
                if (k == 0)
                {
                    sheet1 = hssfworkbook.CreateSheet();
                    var headerRow = sheet1.CreateRow(k);
                    for (int j = 0; j < columns.Length; j++)
                    {
                        headerRow.CreateCell(j).SetCellValue(columns[j]);
                    }
                    k++;
                }

                var dataRow = sheet1.CreateRow(k);
                for (int j = 0; j < columns.Length; j++)
                {
                    switch (dt.Columns[j].ColumnName)
                    {
                        case "CreateTime":
                        case "StartTime":
                        case "EndTime":
                            // Unlike GenerateData, time values here go to NumberToDate without the
                            // empty-or-"0" check.
                            dataRow.CreateCell(j).SetCellValue(dt.Rows[i][j].ToString().NumberToDate());
                            continue;
                        case "PayType":
                            dataRow.CreateCell(j).SetCellValue(CommonUtil.GetPayType(dt.Rows[i][j].ToString()));
                            continue;
                        case "GoodsType":
                            // The text returned by GetGoodsType gets a fixed suffix appended
                            // before it is written.
                            dataRow.CreateCell(j).SetCellValue(CommonUtil.GetGoodsType(dt.Rows[i][j].ToString())+"商品消费");
                            continue;
                    }
                    dataRow.CreateCell(j).SetCellValue(dt.Rows[i][j].ToString());
                }
                k++;
            }
        }
        /// <summary>
        /// 写入.xls  库存处理
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="columns"></param>
        /// <param name="dir"></param>
        /// <param name="headerSplit"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public static string DataReaderStock(SqlDataReader dr, string[] columns, string dir, string headerSplit = "")
        {
            // Saves a reader as an .xls file named after the current time and returns only that
            // file name with its extension; a caller that needs the full path joins it with dir.
            // Title rows come from headerSplit, the column header goes below them, and
            // GenerateDataStock writes the records.
            var fileName = DateTime.Now.ToString("yyyyMMddHHmmssffff");
            // A backslash is added only when dir does not already end in one, so the name never
            // gets a doubled separator.
            var filePath = (dir.EndsWith("\\") ? dir : dir + "\\") + fileName + ".xls";

            InitializeWorkbook();
            ISheet sheet1 = hssfworkbook.CreateSheet(fileName);

            if (columns == null || columns.Length == 0) { throw new Exception("参数错误"); }

            var k = 0;
            // A headerSplit without '&' becomes a single title on row 0. With '&', each piece goes
            // on its own row, numbered by its position in the split. For "Report&Shop A&" the
            // pieces are "Report", "Shop A" and "": titles go on rows 0 and 1, the trailing empty
            // piece is skipped, and k ends at 2, so the column header lands on row 2. Each title
            // row is merged across all data columns.
            if (!string.IsNullOrEmpty(headerSplit))
            {
                if (headerSplit.IndexOf('&') == -1)
                {
                    SetHeader(sheet1, headerSplit, HorizontalAlignment.Center, new CellRangeAddress(0, 0, 0, columns.Length - 1));
                    k++;
                }
                else
                {
                    var header = headerSplit.Split('&');
                    for (int j = 0; j < header.Length; j++)
                    {
                        if (string.IsNullOrEmpty(header[j])) { continue; }
                        // FontHeight is in twentieths of a point, so the first title is 20 pt and
                        // later ones are 11.25 pt.
                        var fontHeight = (j == 0) ? 400 : 225;
                        SetHeader(sheet1, header[j], HorizontalAlignment.Center, new CellRangeAddress(j, j, 0, columns.Length - 1), j, fontHeight);
                        k++;
                    }
                }
            }

            IRow headerRow = sheet1.CreateRow(k);
            for (int i = 0; i < columns.Length; i++)
            {
                headerRow.CreateCell(i).SetCellValue(columns[i]);
            }

            if (dr.HasRows)
            {
                // Data starts on the row right after the column header, k + 1.
                GenerateDataStock(dr, sheet1, columns.Length, k + 1);
            }

            // FileMode.Create makes a new file, or truncates an existing one at the same path.
            FileStream file = new FileStream(filePath, FileMode.Create);
            hssfworkbook.Write(file,false);
            file.Close();

            return fileName + ".xls";
        }
        /// <summary>
        /// 生成综合报表
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="columns"></param>
        /// <param name="dir"></param>
        /// <param name="headerSplit"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public static string DataReaderComXls(ComplexData dr, string[] columns, string dir, string headerSplit = "")
        {
            //文件名称
            var fileName = "会员综合报表";
            //文件路径
            var filePath = (dir.EndsWith("\\") ? dir : dir + "\\") + fileName + ".xls";

            // Builds a fixed-layout summary sheet from one ComplexData object rather than from
            // rows. It writes title rows as the other exports do, then labelled cells at
            // hard-coded positions, into a file whose name never changes, so each call replaces
            // the previous report in dir. The columns array only decides how wide the title rows
            // are merged and must not be empty; its texts are never written.
            InitializeWorkbook();
            ISheet sheet1 = hssfworkbook.CreateSheet(fileName);

            if (columns == null || columns.Length == 0) { throw new Exception("参数错误"); }

            var k = 0;
            if (!string.IsNullOrEmpty(headerSplit))
            {
                if (headerSplit.IndexOf('&') == -1)
                {
                    SetHeader(sheet1, headerSplit, HorizontalAlignment.Center, new CellRangeAddress(0, 0, 0, columns.Length - 1));
                    k++;
                }
                else
                {
                    var header = headerSplit.Split('&');
                    for (int j = 0; j < header.Length; j++)
                    {
                        if (string.IsNullOrEmpty(header[j])) { continue; }
                        var fontHeight = (j == 0) ? 400 : 225;
                        SetHeader(sheet1, header[j], HorizontalAlignment.Center, new CellRangeAddress(j, j, 0, columns.Length - 1), j, fontHeight);
                        k++;
                    }
                }
            }

            // Every money cell is this currency sign followed by the value's default string form,
            // so the cells hold text rather than numbers that Excel can sum.
            var moneyStr = "￥";

            //时间
            IRow dateRow = sheet1.CreateRow(k);
            // Row k holds the period. The member section takes rows k+1 to k+6, consumption takes
            // k+7 to k+19, and goods details and totals take k+20 to k+27.
            dateRow.CreateCell(0).SetCellValue("统计时间段");
            dateRow.CreateCell(1).SetCellValue(dr.sTimePeriod);

            //会员相关
            IRow memRelRow1 = sheet1.CreateRow(k + 1);
            memRelRow1.CreateCell(0).SetCellValue("会员相关统计：");

            IRow memRelRow2 = sheet1.CreateRow(k + 2);
            memRelRow2.CreateCell(1).SetCellValue("新增会员数量：");
            memRelRow2.CreateCell(2).SetCellValue(dr.NewMemCnt.ToString() + "名");
            memRelRow2.CreateCell(3).SetCellValue("售卡工本费：");
            memRelRow2.CreateCell(4).SetCellValue(moneyStr + dr.CardMoney.ToString());

            // Folds the per-level counts into one text, in the collection's enumeration order.
            // Each entry is written as key, a full-width colon, value, the count word and a
            // semicolon, so entries A→3 and B→5 give "A：3名;B：5名;". An empty collection gives an
            // empty cell.
            string memLevel = dr.NewMemLevel.Aggregate("", (current, level) => current + level.Key + "：" + level.Value.ToString() + "名;");
            IRow memRelRow3 = sheet1.CreateRow(k + 3);
            memRelRow3.CreateCell(1).SetCellValue("详细：");
            memRelRow3.CreateCell(2).SetCellValue(memLevel);

            IRow memRelRow4 = sheet1.CreateRow(k + 4);
            memRelRow4.CreateCell(1).SetCellValue("会员总收入：");
            // Member income adds the stored-value top-up total, slot [0] of MemPayMoney, to slots
            // [2] and [3] of MemPayCountMoney, which the detail row labels as count-card cash and
            // bank-card payments. The parentheses group the slots so they are combined before the
            // currency sign is prefixed.
            var memRelMoney = moneyStr + (dr.MemPayMoney[0] + dr.MemPayCountMoney[2] + dr.MemPayCountMoney[3]);
            memRelRow4.CreateCell(2).SetCellValue(memRelMoney);

            IRow memRelRow5 = sheet1.CreateRow(k + 5);
            memRelRow5.CreateCell(1).SetCellValue("会员充值人数：");
            memRelRow5.CreateCell(2).SetCellValue(dr.NewMemPayNum.ToString() + "人");

            // The labels of this row document the slot layout. MemPayMoney [0] is the stored-value
            // top-up total and [1] to [3] are its cash, bank-card and mobile-wallet parts.
            // MemPayCountMoney [0] is the count-card top-up total and [1] to [5] are its balance,
            // cash, bank-card, points and mobile-wallet parts.
            IRow memRelRow6 = sheet1.CreateRow(k + 6);
            memRelRow6.CreateCell(1).SetCellValue("详细：");
            memRelRow6.CreateCell(3).SetCellValue("储值卡充值收费：");
            memRelRow6.CreateCell(4).SetCellValue(moneyStr + dr.MemPayMoney[0]);
            memRelRow6.CreateCell(5).SetCellValue("现金支付：");
            memRelRow6.CreateCell(6).SetCellValue(moneyStr + dr.MemPayMoney[1]);
            memRelRow6.CreateCell(7).SetCellValue("银联支付：");
            memRelRow6.CreateCell(8).SetCellValue(moneyStr + dr.MemPayMoney[2]);
            memRelRow6.CreateCell(9).SetCellValue("支付宝微信支付：");
            memRelRow6.CreateCell(10).SetCellValue(moneyStr + dr.MemPayMoney[3]);
            memRelRow6.CreateCell(11).SetCellValue("计次卡充值收费：");
            memRelRow6.CreateCell(12).SetCellValue(moneyStr + dr.MemPayCountMoney[0]);
            memRelRow6.CreateCell(13).SetCellValue("余额支付：");
            memRelRow6.CreateCell(14).SetCellValue(moneyStr + dr.MemPayCountMoney[1]);
            memRelRow6.CreateCell(15).SetCellValue("现金支付：");
            memRelRow6.CreateCell(16).SetCellValue(moneyStr + dr.MemPayCountMoney[2]);
            memRelRow6.CreateCell(17).SetCellValue("银联支付：");
            memRelRow6.CreateCell(18).SetCellValue(moneyStr + dr.MemPayCountMoney[3]);
            memRelRow6.CreateCell(19).SetCellValue("积分支付：");
            memRelRow6.CreateCell(20).SetCellValue(moneyStr + dr.MemPayCountMoney[4]);
            memRelRow6.CreateCell(21).SetCellValue("支付宝微信支付：");
            memRelRow6.CreateCell(22).SetCellValue(moneyStr + dr.MemPayCountMoney[5]);

            //消费数据统计
            IRow msConsRow1 = sheet1.CreateRow(k + 7);
            msConsRow1.CreateCell(0).SetCellValue("消费数据统计：");

            // RapidConsumptionMoney and ProductsConsumptionMoney share one layout in these rows:
            // [0] total, [1] balance, [2] cash, [3] bank-card, [4] points, [5] profit and [6]
            // mobile-wallet.
            IRow msConsRow2 = sheet1.CreateRow(k + 8);
            msConsRow2.CreateCell(1).SetCellValue("快速消费金额：");
            msConsRow2.CreateCell(2).SetCellValue(moneyStr + dr.RapidConsumptionMoney[0]);
            msConsRow2.CreateCell(3).SetCellValue("快速消费总利润：");
            msConsRow2.CreateCell(4).SetCellValue(moneyStr + dr.RapidConsumptionMoney[5]);

            IRow msConsRow3 = sheet1.CreateRow(k + 9);
            msConsRow3.CreateCell(1).SetCellValue("详细：");
            msConsRow3.CreateCell(4).SetCellValue("余额支付：");
            msConsRow3.CreateCell(5).SetCellValue(moneyStr + dr.RapidConsumptionMoney[1]);
            msConsRow3.CreateCell(7).SetCellValue("现金支付：");
            msConsRow3.CreateCell(8).SetCellValue(moneyStr + dr.RapidConsumptionMoney[2]);

            IRow msConsRow4 = sheet1.CreateRow(k + 10);
            msConsRow4.CreateCell(4).SetCellValue("银联支付：");
            msConsRow4.CreateCell(5).SetCellValue(moneyStr + dr.RapidConsumptionMoney[3]);
            msConsRow4.CreateCell(7).SetCellValue("积分支付：");
            msConsRow4.CreateCell(8).SetCellValue(moneyStr + dr.RapidConsumptionMoney[4]);

            IRow msConsRow5 = sheet1.CreateRow(k + 11);
            msConsRow5.CreateCell(4).SetCellValue("支付宝微信支付：");
            msConsRow5.CreateCell(5).SetCellValue(moneyStr + dr.RapidConsumptionMoney[6]);

            IRow msConsRow6 = sheet1.CreateRow(k + 12);
            msConsRow6.CreateCell(1).SetCellValue("商品消费总金额：");
            msConsRow6.CreateCell(2).SetCellValue(moneyStr + dr.ProductsConsumptionMoney[0]);
            msConsRow6.CreateCell(3).SetCellValue("商品消费总利润：");
            msConsRow6.CreateCell(4).SetCellValue(moneyStr + dr.ProductsConsumptionMoney[5]);

            IRow msConsRow7 = sheet1.CreateRow(k + 13);
            msConsRow7.CreateCell(1).SetCellValue("详细：");
            msConsRow7.CreateCell(4).SetCellValue("余额支付：");
            msConsRow7.CreateCell(5).SetCellValue(moneyStr + dr.ProductsConsumptionMoney[1]);
            msConsRow7.CreateCell(7).SetCellValue("现金支付：");
            msConsRow7.CreateCell(8).SetCellValue(moneyStr + dr.ProductsConsumptionMoney[2]);

            IRow msConsRow8 = sheet1.CreateRow(k + 14);
            msConsRow8.CreateCell(4).SetCellValue("银联支付：");
            msConsRow8.CreateCell(5).SetCellValue(moneyStr + dr.ProductsConsumptionMoney[3]);
            msConsRow8.CreateCell(7).SetCellValue("积分支付：");
            msConsRow8.CreateCell(8).SetCellValue(moneyStr + dr.ProductsConsumptionMoney[4]);

            IRow msConsRow9 = sheet1.CreateRow(k + 15);
            msConsRow9.CreateCell(4).SetCellValue("支付宝微信支付：");
            msConsRow9.CreateCell(5).SetCellValue(moneyStr + dr.ProductsConsumptionMoney[6]);

            IRow msConsRow10 = sheet1.CreateRow(k + 16);
            msConsRow10.CreateCell(1).SetCellValue("消费积分总额：");
            // The labelled points total adds the points-payment slot [4] of rapid and goods
            // consumption.
            msConsRow10.CreateCell(2).SetCellValue((dr.RapidConsumptionMoney[4] + dr.ProductsConsumptionMoney[4]).ToString());

            // SanKeConsumptionMoney uses [2] cash, [3] bank-card, [4] mobile-wallet and [5] profit
            // here, and the visit count comes from SanKeOrderNum.
            IRow msConsRow11 = sheet1.CreateRow(k + 17);
            msConsRow11.CreateCell(1).SetCellValue("散客消费次数：");
            msConsRow11.CreateCell(2).SetCellValue(dr.SanKeOrderNum.ToString() + "次");
            msConsRow11.CreateCell(3).SetCellValue("散客消费总利润：");
            msConsRow11.CreateCell(4).SetCellValue(moneyStr + dr.SanKeConsumptionMoney[5]);

            IRow msConsRow12 = sheet1.CreateRow(k + 18);
            msConsRow12.CreateCell(1).SetCellValue("详细：");
            msConsRow12.CreateCell(4).SetCellValue("现金支付：");
            msConsRow12.CreateCell(5).SetCellValue(moneyStr + dr.SanKeConsumptionMoney[2]);
            msConsRow12.CreateCell(7).SetCellValue("银联支付：");
            msConsRow12.CreateCell(8).SetCellValue(moneyStr + dr.SanKeConsumptionMoney[3]);

            IRow msConsRow13 = sheet1.CreateRow(k + 19);
            msConsRow13.CreateCell(4).SetCellValue("支付宝微信支付：");
            msConsRow13.CreateCell(5).SetCellValue(moneyStr + dr.SanKeConsumptionMoney[4]);

            IRow goodsRow0 = sheet1.CreateRow(k + 20);
            goodsRow0.CreateCell(1).SetCellValue("商品消费详情：");

            // Each goods-kind array below holds its total in slot [0] and its profit in slot [1].
            IRow goodsRow1 = sheet1.CreateRow(k + 21);
            goodsRow1.CreateCell(1).SetCellValue("普通商品：");
            goodsRow1.CreateCell(4).SetCellValue("消费总额：");
            goodsRow1.CreateCell(5).SetCellValue(moneyStr + dr.OrdinaryProductsConsumption[0]);
            goodsRow1.CreateCell(7).SetCellValue("消费利润：");
            goodsRow1.CreateCell(8).SetCellValue(moneyStr + dr.OrdinaryProductsConsumption[1]);

            IRow goodsRow2 = sheet1.CreateRow(k + 22);
            goodsRow2.CreateCell(1).SetCellValue("服务商品：");
            goodsRow2.CreateCell(4).SetCellValue("消费总额：");
            goodsRow2.CreateCell(5).SetCellValue(moneyStr + dr.ServiceProductsConsumption[0]);
            goodsRow2.CreateCell(7).SetCellValue("消费利润：");
            goodsRow2.CreateCell(8).SetCellValue(moneyStr + dr.ServiceProductsConsumption[1]);

            IRow goodsRow3 = sheet1.CreateRow(k + 23);
            goodsRow3.CreateCell(1).SetCellValue("计时商品：");
            goodsRow3.CreateCell(4).SetCellValue("消费总额：");
            goodsRow3.CreateCell(5).SetCellValue(moneyStr + dr.TimingProductsConsumption[0]);
            goodsRow3.CreateCell(7).SetCellValue("消费利润：");
            goodsRow3.CreateCell(8).SetCellValue(moneyStr + dr.TimingProductsConsumption[1]);

            IRow goodsRow4 = sheet1.CreateRow(k + 24);
            goodsRow4.CreateCell(1).SetCellValue("计次商品：");
            goodsRow4.CreateCell(4).SetCellValue("消费总额：");
            goodsRow4.CreateCell(5).SetCellValue(moneyStr + dr.MeteringProductsConsumption[0]);
            goodsRow4.CreateCell(7).SetCellValue("消费利润：");
            goodsRow4.CreateCell(8).SetCellValue(moneyStr + dr.MeteringProductsConsumption[1]);

            IRow goodsRow5 = sheet1.CreateRow(k + 25);
            goodsRow5.CreateCell(1).SetCellValue("客人消费类型：");
            goodsRow5.CreateCell(4).SetCellValue("散客消费总额：");
            goodsRow5.CreateCell(5).SetCellValue(moneyStr + dr.FITConsumption[0]);
            goodsRow5.CreateCell(7).SetCellValue("会员消费总额：");
            goodsRow5.CreateCell(8).SetCellValue(moneyStr + dr.MemConsumption[0]);

            IRow goodsRow6 = sheet1.CreateRow(k + 26);
            goodsRow6.CreateCell(1).SetCellValue("综合现金总收入：");
            // Combined cash income sums the cash slot of four sources: MemPayMoney[1],
            // MemPayCountMoney[2], RapidConsumptionMoney[2] and ProductsConsumptionMoney[2]. The
            // bank-card total next to it uses the following slot of each source in the same way.
            var cashMoney = moneyStr + (dr.MemPayMoney[1] + dr.MemPayCountMoney[2] + dr.RapidConsumptionMoney[2] + dr.ProductsConsumptionMoney[2]);
            goodsRow6.CreateCell(2).SetCellValue(cashMoney);
            goodsRow6.CreateCell(4).SetCellValue("综合银联卡总收入：");
            var unionMonet = moneyStr + (dr.MemPayMoney[2] + dr.MemPayCountMoney[3] + dr.RapidConsumptionMoney[3] + dr.ProductsConsumptionMoney[3]);
            goodsRow6.CreateCell(5).SetCellValue(unionMonet);

            IRow goodsRow7 = sheet1.CreateRow(k + 27);
            goodsRow7.CreateCell(1).SetCellValue("总收入：");
            // Total income is the combined cash sum plus the combined bank-card sum plus
            // CardMoney. Each slot is listed again rather than reusing the two strings above,
            // because those already carry the currency sign.
            goodsRow7.CreateCell(2).SetCellValue(moneyStr + (dr.MemPayMoney[1] + dr.MemPayCountMoney[2] + dr.RapidConsumptionMoney[2] + dr.ProductsConsumptionMoney[2] + dr.MemPayMoney[2] + dr.MemPayCountMoney[3] + dr.RapidConsumptionMoney[3] + dr.ProductsConsumptionMoney[3] + dr.CardMoney));

            FileStream file = new FileStream(filePath, FileMode.Create);
            hssfworkbook.Write(file, false);
            file.Close();

            return fileName + ".xls";
        }


        /// <summary>
        /// Writes the stock records from row i on, one per record, like GenerateData but with no
        /// column-name conversion. Field 1 is treated as the adjustment kind: the text "2" becomes
        /// the loss label, and every other value, including an empty one, becomes the surplus
        /// label.
        /// </summary>
        private static void GenerateDataStock(SqlDataReader dr, ISheet sheet1, int length, int i = 1)
        {
            while (dr.Read())
            {
                IRow dataRow = sheet1.CreateRow(i);
                for (int j = 0; j < length; j++)
                {
                    if (j == 1)
                    {
                        if (dr[j].ToString().Equals("2"))
                        {
                            dataRow.CreateCell(j).SetCellValue("报损");
                        }
                        else
                        {
                            dataRow.CreateCell(j).SetCellValue("报溢");
                        }
                    }
                    else
                    {
                        dataRow.CreateCell(j).SetCellValue(dr[j].ToString());
                    }
                }
                i++;
            }
        }

        /// <summary>
        /// Writes a title cell in column 0 of row i and merges the given region when it spans more
        /// than one cell. The caller must keep region and i on the same row, and must not merge
        /// that row twice.
        /// </summary>
        private static void SetHeader(ISheet sheet1, string headText, HorizontalAlignment horEnum, CellRangeAddress region, int i = 0, double fontHeight = 400)
        {
            ICell c = sheet1.CreateRow(i).CreateCell(0);
            c.SetCellValue(headText);

            // A new style and font are created on every call, so each title row keeps its own size
            // even when several share one sheet.
            ICellStyle style = hssfworkbook.CreateCellStyle();
            var font = hssfworkbook.CreateFont();

            font.FontHeight = fontHeight;

            style.Alignment = horEnum;
            style.SetFont(font);

            c.CellStyle = style;
            //合并居中
            if (region.NumberOfCells > 1)
            {
                // A one-cell region, as when there is only one column, is left unmerged.
                sheet1.AddMergedRegion(region);
            }
        }

        /// <summary>
        /// 写入.xls
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="columns"></param>
        public static string DataReader2Xls(SqlDataReader dr, string[] columns, string dir, string headerSplit = "")
        {
            // Saves a reader as a timestamped .xls file, spreading the records over as many sheets
            // as needed, and returns the file name. Each sheet is named with the timestamp plus a
            // 1-based sheet number and begins with the title rows and the column header. Record
            // fields are read by position up to columns.Length and converted according to their
            // reader column name.
            var fileName = DateTime.Now.ToString("yyyyMMddHHmmssffff");
            var filePath = (dir.EndsWith("\\") ? dir : dir + "\\") + fileName + ".xls";

            InitializeWorkbook();
            ISheet sheet1 = null;
            // i is the sheet number used in the sheet name and n is the next row to write on the
            // current sheet; n at 0 means a new sheet must be started.
            int i = 1;
            var n = 0;

            if (dr.HasRows)
            {
                while (dr.Read())
                {
                    // When n reaches 65535 the next sheet is started, so rows 0 to 65534 of each
                    // sheet are used. With one title row, sheet 1 gets its title on row 0, the
                    // header on row 1 and records on rows 2 to 65534, 65533 records in all, before
                    // sheet 2 starts the same way.
                    if (n == 65535)
                    {
                        n = 0;
                        i++;
                    }
                    if (n == 0)
                    {
                        sheet1 = hssfworkbook.CreateSheet(fileName + i.ToString());
                        // This check runs only when a sheet is being started, so when rows are
                        // present a bad columns array throws on the first record, after that sheet
                        // already exists.
                        if (columns == null || columns.Length == 0) { throw new Exception("参数错误"); }

                        var k = 0;
                        if (!string.IsNullOrEmpty(headerSplit))
                        {
                            if (headerSplit.IndexOf('&') == -1)
                            {
                                SetHeader(sheet1, headerSplit, HorizontalAlignment.Center, new CellRangeAddress(0, 0, 0, columns.Length - 1));
                                k++;
                            }
                            else
                            {
                                var header = headerSplit.Split('&');
                                for (int j = 0; j < header.Length; j++)
                                {
                                    if (string.IsNullOrEmpty(header[j])) { continue; }
                                    var fontHeight = (j == 0) ? 400 : 225;
                                    SetHeader(sheet1, header[j], HorizontalAlignment.Center, new CellRangeAddress(j, j, 0, columns.Length - 1), j, fontHeight);
                                    k++;
                                }
                            }
                        }

                        IRow headerRow = sheet1.CreateRow(k);
                        for (int j = 0; j < columns.Length; j++)
                        {
                            headerRow.CreateCell(j).SetCellValue(columns[j]);
                        }
                        // Moves n past the title rows and the column header, so with k title rows
                        // the first record goes on row k + 1.
                        n = n + k + 1;
                    }
                    var dataRow = sheet1.CreateRow(n);

                    for (int j = 0; j < columns.Length; j++)
                    {
                        // The reader's column name, not the header text, picks the conversion, the
                        // same way as in GenerateData, with BillType and Birthday added.
                        var columnName = dr.GetName(j);
                        switch (columnName)
                        {
                            case "CreateTime":
                            case "StartTime":
                            case "EndTime":
                                if (string.IsNullOrEmpty(dr[j].ToString()) || (dr[j].ToString() == "0"))
                                {
                                    dataRow.CreateCell(j).SetCellValue(dr[j].ToString());
                                }
                                else
                                {
                                    dataRow.CreateCell(j).SetCellValue(dr[j].ToString().NumberToDate());
                                }

                                continue;
                            case "PayType":
                                dataRow.CreateCell(j).SetCellValue(CommonUtil.GetPayType(dr[j].ToString()));
                                continue;
                            case "GoodsType":
                                dataRow.CreateCell(j).SetCellValue(CommonUtil.GetGoodsType(dr[j].ToString()));
                                continue;
                            case "BillType":
                                // BillType "0" becomes the purchase label, and every other value
                                // becomes the return label.
                                dataRow.CreateCell(j).SetCellValue(((dr[j].ToString() == "0") ? "进货" : "退货"));
                                continue;
                            case "Birthday":
                                // Expects a "y-m-d" string. A value with fewer than two '-'
                                // separators is written as it is.
                                var birthday = dr[j].ToString().Split('-');
                                // If any of the first three parts is exactly "0", the raw text is
                                // kept unchanged.
                                if (birthday.Length >= 3 && birthday[0] != "0" && birthday[1] != "0" && birthday[2] != "0")
                                {
                                    // Only a month part of exactly "13" is rewritten, lowered by
                                    // one, so Y-13-D becomes Y-12-D. In that case any parts after
                                    // the third are dropped.
                                    if (birthday[1] == "13")
                                    {
                                        var month = Convert.ToInt32(birthday[1]) - 1;
                                        var newbirthday = birthday[0] + "-" + month.ToString() + "-" + birthday[2];
                                        dataRow.CreateCell(j).SetCellValue(newbirthday);
                                    }
                                    else
                                    {
                                        dataRow.CreateCell(j).SetCellValue(dr[j].ToString());
                                    }
                                }
                                else
                                {
                                    dataRow.CreateCell(j).SetCellValue(dr[j].ToString());
                                }
                                continue;
                        }
                        // Column names not matched above are written as their ToString text.
                        dataRow.CreateCell(j).SetCellValue(dr[j].ToString());
                    }
                    n++;
                }
            }
            else
            {
                // With no records, one sheet named only by the timestamp, with no number suffix,
                // gets the title rows and the column header, so an empty export still has a
                // header.
                if (columns == null || columns.Length == 0) { throw new Exception("参数错误"); }

                var n1 = 0;
                sheet1 = hssfworkbook.CreateSheet(fileName);
                if (!string.IsNullOrEmpty(headerSplit))
                {
                    if (headerSplit.IndexOf('&') == -1)
                    {
                        SetHeader(sheet1, headerSplit, HorizontalAlignment.Center, new CellRangeAddress(0, 0, 0, columns.Length - 1));
                        n1++;
                    }
                    else
                    {
                        var header = headerSplit.Split('&');
                        for (int j = 0; j < header.Length; j++)
                        {
                            if (string.IsNullOrEmpty(header[j])) { continue; }
                            var fontHeight = (j == 0) ? 400 : 225;
                            SetHeader(sheet1, header[j], HorizontalAlignment.Center, new CellRangeAddress(j, j, 0, columns.Length - 1), j, fontHeight);
                            n1++;
                        }
                    }
                }
                IRow headerRow = sheet1.CreateRow(n1);
                for (int j = 0; j < columns.Length; j++)
                {
                    headerRow.CreateCell(j).SetCellValue(columns[j]);
                }
            }

            FileStream file = new FileStream(filePath, FileMode.Create);
            hssfworkbook.Write(file, false);
            file.Close();

            return fileName + ".xls";
        }
        /// <summary>
        /// 生成客户会员导入模板
        /// </summary>
        /// <param name="tmpPath"></param>
        public static string ProductXlsTemplate(string title = "商品信息批量录入模板", string header = null, string tmpPath = null, string sheetName = "worksheet1", string dir = @"D:\test", int row = 4, int begin = 0, List<string> feilds = null, short height = 2500)
        {
            // Fills a copy of an existing template and saves it under dir as a timestamped .xls,
            // returning the file name; the template file itself is only read. It writes title into
            // cell A1 of sheetName and header into A2 when given, sets the height of row 2, and
            // appends the feilds texts to sheet row `row` starting at column begin.
            var fileName = DateTime.Now.ToString("yyyyMMddHHmmssffff");
            //文件路径
            var filePath = (dir.EndsWith("\\") ? dir : dir + "\\") + fileName + ".xls";
            InitializeWorkbook(tmpPath);
            // GetSheet, GetRow and GetCell return null for a sheet, row or cell the template
            // lacks. The template must therefore already contain sheetName, rows 0, 1 and `row`,
            // and cells A1 and A2, or the next call throws a NullReferenceException.
            ISheet sheet1 = hssfworkbook.GetSheet(sheetName);
            sheet1.GetRow(0).GetCell(0).SetCellValue(title);
            if (!string.IsNullOrEmpty(header))
            {
                sheet1.GetRow(1).GetCell(0).SetCellValue(header);
            }
            // Row height is in twentieths of a point, so the default 2500 gives row 2 a height of
            // 125 pt.
            sheet1.GetRow(1).Height = height;
            if (feilds != null)
            {
                for(var i = 0; i < feilds.Count; i++)
                {
                    // Trace with row 4, begin 2 and feilds ["Name", "Price"]: cells C5 and D5 get
                    // the two texts.
                    sheet1.GetRow(row).CreateCell(begin + i).SetCellValue(feilds[i]);
                    // Each new cell copies the style of Cells[0], the first cell that physically
                    // exists in that row. That is column 0 only when the template has a cell
                    // there, and the row must have at least one cell before the loop starts.
                    sheet1.GetRow(row).GetCell(begin + i).CellStyle = sheet1.GetRow(row).Cells[0].CellStyle;
                }
            }
            WriteToFile(filePath);

            return fileName + ".xls";
        }
        /// <summary>
        /// 商品列表数据导出至excel模板
        /// </summary>
        /// <param name="tmpPath"></param>
        public static string ProductXlsTemplate2(string title = "商品信息批量录入模板", string header = null, string tmpPath = null, string sheetName = "worksheet1", string dir = @"D:\test", int row = 4, int begin = 0, List<string> feilds = null)
        {
            // Same as ProductXlsTemplate, except that header goes into cell A4 and no row height
            // is changed.
            var fileName = DateTime.Now.ToString("yyyyMMddHHmmssffff");
            //文件路径
            var filePath = (dir.EndsWith("\\") ? dir : dir + "\\") + fileName + ".xls";
            InitializeWorkbook(tmpPath);
            ISheet sheet1 = hssfworkbook.GetSheet(sheetName);
            sheet1.GetRow(0).GetCell(0).SetCellValue(title);
            if (!string.IsNullOrEmpty(header))
            {
                sheet1.GetRow(3).GetCell(0).SetCellValue(header);
            }

            if (feilds != null)
            {
                for (var i = 0; i < feilds.Count; i++)
                {
                    sheet1.GetRow(row).CreateCell(begin + i).SetCellValue(feilds[i]);
                    sheet1.GetRow(row).GetCell(begin + i).CellStyle = sheet1.GetRow(row).Cells[0].CellStyle;
                }
            }
            WriteToFile(filePath);

            return fileName + ".xls";
        }

        /// <summary>
        /// Writes the thread's current workbook into a new MemoryStream and hands that stream to
        /// the caller, who owns it from then on.
        /// </summary>
        private static MemoryStream WriteToStream()
        {
            MemoryStream file = new MemoryStream();
            hssfworkbook.Write(file, false);
            return file;
        }

        private static void WriteToStreamDir()
        {
            MemoryStream file = new MemoryStream();
            hssfworkbook.Write(file, false);
        }


        #region
        /// <summary>
        /// Instance counterpart of ToDate, with the same conversion and fallback; it needs an
        /// XlsUtil instance only because it is not static.
        /// </summary>
        public string OleDateToString(object obj)
        {
            try
            {
                var dateTime = DateTime.FromOADate(Convert.ToDouble(obj));
                return dateTime.ToString("yyyy-MM-dd");
            }
            catch
            {
                return obj.ToString();
            }
        }
        /// <summary>
        /// 初始化工作表
        /// </summary>
        private static void InitializeWorkbook()
        {
            // Replaces the thread's workbook with an empty .xls one, dropping any workbook an
            // earlier export on this thread left behind.
            hssfworkbook = new HSSFWorkbook();
        }

        private static void InitializeWorkbook(string tmpPath)
        {
            // Loads a template into the thread's workbook; the using block closes the file stream
            // once the workbook constructor returns.
            using (FileStream fs = new FileStream(tmpPath, FileMode.Open, FileAccess.Read))
            {
                // The test is case-sensitive and looks only at the ending "xlsx", so a name ending
                // in ".XLSX" is handed to the .xls reader.
                if (tmpPath.EndsWith("xlsx"))
                {
                    //This is xlsx fomat file template
                    hssfworkbook = new XSSFWorkbook(fs, false);
                }
                else
                {
                    //This is xls fomat file template
                    hssfworkbook = new HSSFWorkbook(fs);
                }
            }
        }

        /// <summary>
        /// Saves the thread's workbook to filePath, creating the file or truncating an existing
        /// one.
        /// </summary>
        private static void WriteToFile(string filePath)
        {
            FileStream file = new FileStream(filePath, FileMode.Create);
            hssfworkbook.Write(file, false);
            file.Close();
        }


        /// <summary>
        /// 读取DataTable
        /// </summary>
        /// <param name="filePath">excel文件路径</param>
        /// <returns></returns>
        public static DataTable ToReadOnlyTable(string filePath = @"c:\客户会员资料.xls")
        {
            #region 2.初始化Excel文件
            // Reads the first whole worksheet of an Excel file into a DataTable through OleDb and
            // returns it. It returns null when filePath has no extension or no worksheet
            // qualifies. The OleDb provider chosen below (Jet or ACE) must be installed on the
            // machine.
            String OleDbConnectString = String.Empty;
            String OleDbSelectCommandText = @"Select * FROM [{0}]";
            //OleDbConnection连接Excel串字符串
            string extension = System.IO.Path.GetExtension(filePath);
            if (string.IsNullOrEmpty(extension))
            {
                return null;
            }
            // The comparison is exact and case-sensitive, so only a lower-case ".xls" picks Jet;
            // ".xlsx", ".XLS" and any other extension pick ACE.
            if (extension == ".xls")
            {
                // HDR=YES takes the first sheet row as column names, and IMEX=1 makes the driver
                // read mixed-type columns as text.
                OleDbConnectString = "Provider=Microsoft.Jet.OLEDB.4.0;" +
                                     "Data Source=" + filePath + ";;" +
                                     "Extended Properties=\"Excel 8.0;HDR=YES;IMEX=1\"";
            }
            else
            {
                OleDbConnectString = "Provider=Microsoft.ACE.OLEDB.12.0;" +
                                   "Data Source=" + filePath + ";;" +
                                   "Extended Properties=\"Excel 12.0;HDR=YES;IMEX=1\"";
            }
            #endregion
            #region 3.OleDb连接Excel 读取DataTable
            OleDbConnection myConn = null;
            OleDbDataAdapter myDataAdapter = null;
            DataTable dt = null;
            try
            {
                myConn = new OleDbConnection(OleDbConnectString);
                myConn.Open();
                string sheetName = "";
                // Restricting TABLE_TYPE to "TABLE" lists worksheets and named ranges, each as a
                // table name.
                dt = myConn.GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
                myDataAdapter = new OleDbDataAdapter();
                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    sheetName = (string)dt.Rows[j]["TABLE_NAME"];
                    // A name is taken when it has no '$', or when it ends with '$' after quotes
                    // are removed, which is how whole worksheets are listed. For example, "'My
                    // Sheet$'" passes, while "Sheet1$Print_Area" is skipped.
                    if (!sheetName.Contains("$") || sheetName.Replace("'", "").EndsWith("$"))
                    {
                        myDataAdapter.SelectCommand = new OleDbCommand(string.Format(OleDbSelectCommandText, sheetName), myConn);
                        DataSet myDataSet = new DataSet();
                        myDataAdapter.Fill(myDataSet, sheetName);
                        // Returns as soon as the first qualifying sheet is loaded; the finally
                        // block still runs and closes the connection.
                        return myDataSet.Tables[0];
                    }
                }
            }
            catch (Exception error)
            {
                // The caught exception is thrown again, so callers see any OleDb failure, and the
                // finally block runs either way.
                throw error;
            }
            finally
            {
                // 关闭连接
                if (myConn.State == System.Data.ConnectionState.Open)
                {
                    myConn.Close();
                    myDataAdapter.Dispose();
                    myConn.Dispose();
                }
            }
            #endregion
            // Reached only when the schema listed no qualifying name.
            return null;
        }

        /// <summary>
        /// 生成统计表
        /// </summary>
        /// <param name="tableDic"></param>
        /// <param name="columnsDic"></param>
        public static string DataReader2StatisticalXls(Dictionary<string, DataTable> tableDic, Dictionary<string,string[]> columnsDic, string dir, string headerSplit = "")
        {
            // Saves several tables into one timestamped .xls, one sheet per tableDic key in the
            // dictionary's enumeration order, and returns the file name. Every key needs a
            // non-empty column list in columnsDic, or an exception is thrown before any file is
            // written. The same headerSplit title rows are repeated on every sheet.
            var fileName = DateTime.Now.ToString("yyyyMMddHHmmssffff");
            var filePath = (dir.EndsWith("\\") ? dir : dir + "\\") + fileName + ".xls";

            InitializeWorkbook();
            ISheet sheet1 = null;

            foreach (var item in tableDic.Keys)
            {
                var dt = tableDic[item];
                // Sheet names come straight from the keys, so each key must be usable as an .xls
                // sheet name.
                sheet1 = hssfworkbook.CreateSheet(item);

                if (!columnsDic.ContainsKey(item)) { throw new Exception("参数错误"); }
                var columns = columnsDic[item];

                if (columns == null || columns.Length == 0) { throw new Exception("参数错误"); }

                var k = 0;
                if (!string.IsNullOrEmpty(headerSplit))
                {
                    if (headerSplit.IndexOf('&') == -1)
                    {
                        SetHeader(sheet1, headerSplit, HorizontalAlignment.Center, new CellRangeAddress(0, 0, 0, columns.Length - 1));
                        k++;
                    }
                    else
                    {
                        var header = headerSplit.Split('&');
                        for (int j = 0; j < header.Length; j++)
                        {
                            if (string.IsNullOrEmpty(header[j])) { continue; }
                            var fontHeight = (j == 0) ? 400 : 225;
                            SetHeader(sheet1, header[j], HorizontalAlignment.Center, new CellRangeAddress(j, j, 0, columns.Length - 1), j, fontHeight);
                            k++;
                        }
                    }
                }

                IRow headerRow = sheet1.CreateRow(k);
                for (int i = 0; i < columns.Length; i++)
                {
                    headerRow.CreateCell(i).SetCellValue(columns[i]);
                }

                // An empty table keeps only its title and header rows. Rows beyond 65000 continue
                // on extra unnamed sheets that carry only the column header.
                if (dt.Rows.Count > 0)
                {
                    GenerateTableData(dt, sheet1, columns, k+1);
                }
            }

            FileStream file = new FileStream(filePath, FileMode.Create);
            hssfworkbook.Write(file, false);
            file.Close();

            return fileName + ".xls";
        }

        public static string CreateMainAndChildToXls(string title, DataTable mainTable, string[] mainColumns, Dictionary<int, DataTable> childDic, string[] childColumns, string dirpath)
        {
            // Saves a master-detail report to a timestamped .xls in dirpath and returns the file
            // name. Each mainTable row is written by GenerateMainData, followed by a detail header
            // and that row's child rows from childDic. childDic therefore needs an entry keyed by
            // every main row index from 0 to mainTable.Rows.Count-1, or the dictionary lookup
            // throws. Main columns start at column 0, child columns at column 2, and column 1
            // holds the merged label.
            InitializeWorkbook();
            ISheet sheet1 = hssfworkbook.CreateSheet();
            var rowIndex = 0;
            if (!string.IsNullOrEmpty(title))
            {
                if (title.IndexOf('&') == -1)
                {
                    // Child columns occupy columns 2 to childColumns.Length + 1, so the title is
                    // merged across columns 0 to that last child column; with 3 child columns that
                    // is A to E.
                    SetHeader(sheet1, title, HorizontalAlignment.Center, new CellRangeAddress(0, 0, 0, childColumns.Length + 1));
                    rowIndex++;
                }
                else
                {
                    var header = title.Split('&');
                    for (int j = 0; j < header.Length; j++)
                    {
                        if (string.IsNullOrEmpty(header[j])) { continue; }
                        var fontHeight = (j == 0) ? 400 : 225;
                        SetHeader(sheet1, header[j], HorizontalAlignment.Center, new CellRangeAddress(j, j, 0, childColumns.Length + 1), j, fontHeight);
                        rowIndex++;
                    }
                }
            }

            int i = rowIndex;
            // SetColumnWidth takes units of 1/256 of a character width, so 18 * 256 makes each
            // column except the first about 18 characters wide; column 0 keeps the default width.
            int width = 18;

            // Grey-filled, bold, thin-bordered style shared by every main and detail header cell.
            // Creating it once keeps the workbook's style count fixed however many rows are
            // written.
            ICellStyle mainHeaderStyle = hssfworkbook.CreateCellStyle();
            mainHeaderStyle.BorderBottom = BorderStyle.Thin;
            mainHeaderStyle.BorderLeft = BorderStyle.Thin;
            mainHeaderStyle.BorderRight = BorderStyle.Thin;
            mainHeaderStyle.BorderTop = BorderStyle.Thin;
            mainHeaderStyle.Alignment = HorizontalAlignment.Center;
            mainHeaderStyle.FillForegroundColor = HSSFColor.Grey25Percent.Index;
            mainHeaderStyle.FillPattern = FillPattern.SolidForeground;
            IFont mainHeaderFont = hssfworkbook.CreateFont();
            mainHeaderFont.FontHeightInPoints = 10;
            mainHeaderFont.IsBold = true;
            mainHeaderStyle.SetFont(mainHeaderFont);

            IRow mainHeaderRow = sheet1.CreateRow(i);
            for (int j = 0; j < mainColumns.Length; j++)
            {
                mainHeaderRow.CreateCell(j).SetCellValue(mainColumns[j]);
                mainHeaderRow.GetCell(j).CellStyle = mainHeaderStyle;
                if (j != 0)
                {
                    sheet1.SetColumnWidth(j, width * 256);
                }
            }
            i += 1;

            // Bordered, centred style shared by all data cells and by the detail label.
            ICellStyle mainCellStyle = hssfworkbook.CreateCellStyle();
            mainCellStyle.BorderBottom = BorderStyle.Thin;
            mainCellStyle.BorderLeft = BorderStyle.Thin;
            mainCellStyle.BorderRight = BorderStyle.Thin;
            mainCellStyle.BorderTop = BorderStyle.Thin;
            mainCellStyle.Alignment = HorizontalAlignment.Center;
            mainCellStyle.VerticalAlignment = VerticalAlignment.Center;

            IFont font = hssfworkbook.CreateFont();
            font.FontHeightInPoints = 10;
            mainCellStyle.SetFont(font);
            for (var j = 0; j < mainTable.Rows.Count; j++)
            {
                // The check runs only before each main row, so a main row and its detail block are
                // always written on one sheet. Once i reaches 65000, the next main row starts a
                // new unnamed sheet with only the main header on row 0 and no title.
                if (i >= 65000) { i = 0; }
                if (i == 0)
                {
                    sheet1 = hssfworkbook.CreateSheet();
                    var headerRow = sheet1.CreateRow(i);
                    for (int index = 0; index < mainColumns.Length; index++)
                    {
                        headerRow.CreateCell(index).SetCellValue(mainColumns[index]);
                        headerRow.GetCell(index).CellStyle = mainHeaderStyle;
                        if (index != 0)
                        {
                            sheet1.SetColumnWidth(index, width * 256);
                        }
                    }
                    i++;
                }
                // GenerateMainData writes at row i and advances i by one through the ref
                // parameter, so the detail header lands right under its main row.
                GenerateMainData(mainTable, j, sheet1, mainCellStyle, mainColumns.Length, ref i);
                var childHeaderRow = sheet1.CreateRow(i);
                // The loop runs childColumns.Length + 1 times: pass 0 writes the detail label in
                // column 1, and pass n writes child column name n-1 in column n+1.
                for (int index = 0; index < childColumns.Length + 1; index++)
                {
                    if (index == 0)
                    {
                        childHeaderRow.CreateCell(index + 1).SetCellValue("详情：");
                        childHeaderRow.GetCell(index + 1).CellStyle = mainCellStyle;
                    }
                    else
                    {
                        childHeaderRow.CreateCell(index + 1).SetCellValue(childColumns[index - 1]);
                        childHeaderRow.GetCell(index + 1).CellStyle = mainHeaderStyle;
                    }
                }
                i += 1;

                // Advances i by one per child row, leaving it on the first free row after the
                // block.
                GenerateChildData(childDic[j], sheet1, mainCellStyle, childColumns.Length, ref i);

                if (childDic[j].Rows.Count > 0)
                {
                    // Merges column 1 from the detail header down to the last child row. Trace:
                    // with the detail header on row 10 and three child rows on rows 11 to 13, i
                    // ends at 14 and the region is 14-1-3 = 10 to 13. With no child rows nothing
                    // is merged.
                    sheet1.AddMergedRegion(new CellRangeAddress(i - 1 - childDic[j].Rows.Count, i - 1, 1, 1));
                }
            }

            // Here the name is built with its extension, and Path.Combine joins it to dirpath.
            var fileName = DateTime.Now.ToString("yyyyMMddHHmmssffff") + ".xls";
            FileStream fileToExport = new FileStream(System.IO.Path.Combine(dirpath.EndsWith("\\") ? dirpath : dirpath + "\\", fileName), FileMode.Create);
            hssfworkbook.Write(fileToExport, false);
            fileToExport.Close();

            return fileName;
        }

        /// <summary>
        /// Writes row currentRowIndex of dt as one styled sheet row at rowIndex, then advances
        /// rowIndex by one for the caller. Columns are read by position 0 to columnCount-1 and
        /// converted according to dt's column name.
        /// </summary>
        private static void GenerateMainData(DataTable dt, int currentRowIndex, ISheet sheet, ICellStyle cellStyle, int columnCount, ref int rowIndex)
        {
            var row = sheet.CreateRow(rowIndex);
            for (var i = 0; i < columnCount; i++)
            {
                var columnName = dt.Columns[i].ColumnName;
                switch (columnName)
                {
                    // BillType "2" and "3" become the loss and surplus labels, and other values
                    // are written unchanged. The inner break leaves only the inner switch; the
                    // outer break that follows ends this column's case.
                    case "BillType":
                        switch (dt.Rows[currentRowIndex][i].ToString())
                        {
                            case "2":
                                row.CreateCell(i).SetCellValue("报损");
                                break;
                            case "3":
                                row.CreateCell(i).SetCellValue("报溢");
                                break;
                            default:
                                row.CreateCell(i).SetCellValue(dt.Rows[currentRowIndex][i].ToString());
                                break;
                        }
                        break;
                    case "CreateTime":
                    case "StartTime":
                    case "EndTime":
                        row.CreateCell(i).SetCellValue(dt.Rows[currentRowIndex][i].ToString().NumberToDate());
                        break;
                    case "PayType":
                        row.CreateCell(i).SetCellValue(CommonUtil.GetPayType(dt.Rows[currentRowIndex][i].ToString()));
                        break;
                    // StaffType codes "1" to "6" map to six commission labels: card sale, top-up,
                    // count top-up, quick consumption, goods consumption and count consumption.
                    // Any other value is written as it is.
                    case "StaffType":
                        switch (dt.Rows[currentRowIndex][i].ToString())
                        {
                            case "1":
                                row.CreateCell(i).SetCellValue("售卡提成");
                                break;
                            case "2":
                                row.CreateCell(i).SetCellValue("充值提成");
                                break;
                            case "3":
                                row.CreateCell(i).SetCellValue("充次提成");
                                break;
                            case "4":
                                row.CreateCell(i).SetCellValue("快速消费提成");
                                break;
                            case "5":
                                row.CreateCell(i).SetCellValue("商品消费提成");
                                break;
                            case "6":
                                row.CreateCell(i).SetCellValue("计次消费提成");
                                break;
                            default:
                                row.CreateCell(i).SetCellValue(dt.Rows[currentRowIndex][i].ToString());
                                break;
                        }
                        break;
                    default:
                        row.CreateCell(i).SetCellValue(dt.Rows[currentRowIndex][i].ToString());
                        break;
                }
                // The style is applied after the switch, so whichever branch created cell i, that
                // cell gets it.
                row.GetCell(i).CellStyle = cellStyle;
            }
            rowIndex += 1;
        }

        /// <summary>
        /// Writes each row of dt as a sheet row starting at rowIndex and advances rowIndex once per
        /// row. Values go two columns to the right of their table position, so table column 0 lands
        /// in sheet column 2, under the matching detail header name.
        /// </summary>
        private static void GenerateChildData(DataTable dt, ISheet sheet, ICellStyle cellStyle, int columnCount, ref int rowIndex)
        {
            for (var i = 0; i < dt.Rows.Count; i++)
            {
                var dataRow = sheet.CreateRow(rowIndex);
                // An empty styled cell is written in column 1 on every child row, so every cell of
                // the merged label column carries the bordered style.
                dataRow.CreateCell(1).SetCellValue("");
                dataRow.GetCell(1).CellStyle = cellStyle;
                for (int j = 0; j < columnCount; j++)
                {
                    switch (dt.Columns[j].ColumnName)
                    {
                        case "CreateTime":
                        case "StartTime":
                        case "EndTime":
                            dataRow.CreateCell(j + 2).SetCellValue(dt.Rows[i][j].ToString().NumberToDate());
                            break;
                        case "PayType":
                            dataRow.CreateCell(j + 2).SetCellValue(CommonUtil.GetPayType(dt.Rows[i][j].ToString()));
                            break;
                        case "GoodsType":
                            dataRow.CreateCell(j + 2).SetCellValue(CommonUtil.GetGoodsType(dt.Rows[i][j].ToString()));
                            break;
                        default:
                            dataRow.CreateCell(j + 2).SetCellValue(dt.Rows[i][j].ToString());
                            break;
                    }
                    dataRow.GetCell(j + 2).CellStyle = cellStyle;
                }
                rowIndex += 1;
            }
        }
        #endregion
    }
}
