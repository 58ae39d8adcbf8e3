/*
 * Builds Excel workbooks in memory with NPOI and returns their bytes, for two purposes: import
 * templates and report exports. Template builders write a title row, a remark row and a header row
 * whose required columns are starred in red. They also add a 导入说明 sheet that lists reference ids
 * and field rules side by side. Report exporters either read DTO properties by reflection, taking
 * headers from DescriptionAttribute, or write fixed columns followed by nested detail blocks. Both
 * kinds share the private style and header helpers, and header and content loops must apply the
 * same property filters so that columns line up.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Order;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace Luck.Garvetra.NPOI
{
    /// <summary>
    /// Holds only static methods and no fields. Each call builds and closes its own workbook, so no
    /// state carries from one call to the next.
    /// </summary>
    public class NpoiHelper
    {
        /// <summary>
        /// 导入会员字段录入说明
        /// </summary>
        /// <param name="head"></param>
        /// <param name="title"></param>
        /// <param name="memberLevel"></param>
        /// <returns></returns>
        public static byte[] MemberFieldToExcel(Dictionary<string, int> head, string title, List<LevelOptionItem> memberLevel, Dictionary<string, string> vaildRule, string sheetName = "", string remark = "")
        {
            // Builds a two-sheet member import template. head maps each header text to a flag
            // where 1 means required, and its enumeration order sets the column order. memberLevel
            // and vaildRule fill the instruction sheet, levels in columns 0 and 1 and rules in
            // columns 5 and 6, both starting on row 2.
            IWorkbook wb = new HSSFWorkbook();
            // A null or empty name falls back to sheet1. Any other value is used as given for the
            // template tab.
            sheetName = string.IsNullOrEmpty(sheetName) ? "sheet1" : sheetName;
            ISheet tSheet = wb.CreateSheet(sheetName);
            // The template sheet is created first so that it opens as the first tab. The
            // instruction sheet follows.
            ISheet sheet = wb.CreateSheet("导入说明");
            // Row 0 of the instruction sheet holds two section headings, one at column 0 above the
            // level list and one at column 5 above the rules. Columns 2 to 4 stay blank as a gap
            // between the sections.
            var titleRow = sheet.CreateRow(0);
            var titleRow1 = titleRow.CreateCell(0); titleRow1.SetCellValue("会员等级");
            var titleRow2 = titleRow.CreateCell(5); titleRow2.SetCellValue("字段录入说明");
            // TitleStyle makes a fresh style and font on each call, so the two headings get
            // separate style objects with identical settings.
            titleRow1.CellStyle = TitleStyle(wb);//表头水平居中
            titleRow2.CellStyle = TitleStyle(wb);

            // CellRangeAddress takes first row, last row, first column and last column, all
            // zero-based and inclusive. Each heading therefore covers the two columns of its own
            // section: 0 to 1 for levels and 5 to 6 for rules.
            CellRangeAddress titleRangeAddress = new CellRangeAddress(0, 0, 0, 1);
            CellRangeAddress contentRangeAddress = new CellRangeAddress(0, 0, 5, 6);

            sheet.AddMergedRegion(titleRangeAddress);
            sheet.AddMergedRegion(contentRangeAddress);

            // Row 1 labels the columns of both sections, so the data of both sections starts on
            // row 2.
            var rowHeader = sheet.CreateRow(1);
            rowHeader.CreateCell(0).SetCellValue("等级名称");
            rowHeader.CreateCell(1).SetCellValue("编号");
            rowHeader.CreateCell(5).SetCellValue("名称");
            rowHeader.CreateCell(6).SetCellValue("录入规则");

            // Widths are in 1/256 of a character, so 256 * 30 gives 30 characters. The rule text
            // column gets 60 characters because rule descriptions are the longest entries.
            sheet.SetColumnWidth(0, 256 * 30);
            sheet.SetColumnWidth(1, 256 * 30);
            sheet.SetColumnWidth(5, 256 * 30);
            sheet.SetColumnWidth(6, 256 * 60);
            int rowIndex = 2;//忽略表头
            // One text style is created here and shared by every id cell. This avoids adding one
            // style per row to the workbook.
            var cellStyle1 = wb.CreateCellStyle();
            var format = wb.CreateDataFormat();
            // The "text" format keeps Excel from reading the id as a number, which would drop
            // leading zeros or show long ids in scientific notation.
            cellStyle1.DataFormat = format.GetFormat("text");
            foreach (var level in memberLevel)
            {
                // Each level gets a new row from row 2 down, so n levels fill rows 2 to n+1. The
                // rule loop below depends on these rows already existing so that it can add to
                // them.
                var row = sheet.CreateRow(rowIndex);
                row.CreateCell(0).SetCellValue(level.LevelName);
                // The id is written with the overload matching its type.
                row.CreateCell(1).SetCellValue(level.Id);
                // GetCell(1) returns the cell that was just created on the line above, so it is
                // never null here.
                row.GetCell(1).CellStyle = cellStyle1;
                rowIndex++;
            }
            //添加规则
            int ssIndex = 2;
            // Rules share rows 2 onward with the level list. GetRow reuses a level row so that its
            // cells in columns 0 and 1 are kept. CreateRow would replace the row.
            foreach (var dic in vaildRule)
            {
                var row = sheet.GetRow(ssIndex);
                if (row == null)
                {
                    row = sheet.CreateRow(ssIndex);
                }
                // Only columns 5 and 6 are written, so the level cells of a shared row stay
                // intact. Example: 3 levels and 5 rules give rows 2 to 4 holding both sections and
                // rows 5 and 6 holding rules only.
                row.CreateCell(5).SetCellValue(dic.Key);
                row.CreateCell(6).SetCellValue(dic.Value);
                ssIndex++;
            }
            // The template sheet has three rows: the title at row 0, the remark at row 1 and the
            // column headers at row 2. Nothing is written below row 2.
            IRow row1 = tSheet.CreateRow(0);
            // 25 points leaves room for the 20-point title font set below.
            row1.HeightInPoints = 25;
            row1.CreateCell(0).SetCellValue(title);
            //表头样式
            ICellStyle headStyle = wb.CreateCellStyle();
            headStyle.Alignment = HorizontalAlignment.Center;
            IFont font = wb.CreateFont();
            font.FontHeightInPoints = 20;
            font.IsBold = true;
            headStyle.SetFont(font);
            // GetCell(0) returns the title cell created two lines above.
            row1.GetCell(0).CellStyle = headStyle;

            // The title is merged across one column per header entry, so head needs at least one
            // entry.
            tSheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, head.Count - 1));

            //文本样式
            ICellStyle remarkStyle = wb.CreateCellStyle();
            // Left alignment keeps a long remark reading from the first column of its merged band
            // instead of centring it across the template.
            remarkStyle.Alignment = HorizontalAlignment.Left;
            IFont remarkFont = wb.CreateFont();
            remarkFont.IsBold = true;
            remarkFont.Color = (short)FontColor.Red;
            remarkFont.FontHeightInPoints = 11;
            remarkStyle.SetFont(remarkFont);
            // The remark row is always created. With the default empty remark it is a blank
            // red-styled band between the title and the headers.
            var remarkRow = tSheet.CreateRow(1);
            var remarkCell = remarkRow.CreateCell(0);
            remarkCell.CellStyle = remarkStyle;
            remarkCell.SetCellValue(remark);
            // The remark row is merged to the same width as the title.
            tSheet.AddMergedRegion(new CellRangeAddress(1, 1, 0, head.Count - 1));

            // Row heights are in 1/20 of a point, so 400 gives a 20-point header row.
            IRow headRow = tSheet.CreateRow(2);
            headRow.Height = 400;
            // columnIndex follows the enumeration order of head, so the first entry lands in
            // column 0 and each later entry one column to the right.
            int columnIndex = 0;
            //必填项字体
            IFont redFont = wb.CreateFont();
            redFont.IsBold = true;
            redFont.Color = (short)FontColor.Red;
            var cellStyle = wb.CreateCellStyle();
            cellStyle.SetFont(redFont);
            foreach (var h in head)
            {
                var cell = headRow.CreateCell(columnIndex);
                // A value of 1 marks a required field. It gets a leading * and red bold text.
                // Every other value is treated as optional.
                if (h.Value == 1)
                {
                    cell.SetCellValue($"*{h.Key}");
                    // RedTextStyle and NormalTextStyle each create a new style and font on every
                    // call. A template with many headers therefore adds one style per header cell
                    // to the workbook.
                    cell.CellStyle = RedTextStyle(wb);
                }
                else
                {
                    cell.SetCellValue(h.Key);
                    cell.CellStyle = NormalTextStyle(wb);
                }
                // The width unit is 1/256 of a character, so 256 * 14 gives 14 characters.
                tSheet.SetColumnWidth(columnIndex, 256 * 14);
                columnIndex++;
            }
            byte[] ba;
            using (MemoryStream ms = new MemoryStream())
            {
                // Write serialises the whole workbook into the memory stream. No file is touched,
                // and the bytes are taken from the stream before the using block disposes it.
                wb.Write(ms);
                ba = ms.GetBuffer();
                wb.Close();
            }
            return ba;
        }






        /// <summary>
        /// 送货单导入模版
        /// </summary>
        /// <param name="head"></param>
        /// <param name="title"></param>
        /// <param name="sheetName"></param>
        /// <returns></returns>
        public static byte[] DeliveryToExcel(Dictionary<string, int> head, string title, string sheetName = "", bool flag = true)
        {
            // Builds the delivery import template. Unlike the other templates it has no remark
            // row, so the headers sit on row 1. The instruction sheet is optional: with flag set
            // to false the workbook has only the template sheet.
            IWorkbook wb = new HSSFWorkbook();
            sheetName = string.IsNullOrEmpty(sheetName) ? "sheet1" : sheetName;
            ISheet tSheet = wb.CreateSheet(sheetName);


            //导入说明信息
            if (flag)
            {
                // This instruction sheet holds only a heading and two fixed lines of text. It has
                // no id list and no rule table.
                ISheet sheet = wb.CreateSheet("导入说明");
                //////////////////// 主标题 ////////////////////	
                var noteRow = sheet.CreateRow(0);
                var cellRow1 = noteRow.CreateCell(0);
                cellRow1.SetCellValue("录入说明");
                cellRow1.CellStyle = TitleStyle(wb);//表头水平居中
                // Rows 0 to 2 are each merged across columns 0 to 5 so that the long instruction
                // lines are not cut off.
                var titleRow1 = new CellRangeAddress(0, 0, 0, 5);
                var titleRow2 = new CellRangeAddress(1, 1, 0, 5);
                var titleRow3 = new CellRangeAddress(2, 2, 0, 5);
                sheet.AddMergedRegion(titleRow1);
                sheet.AddMergedRegion(titleRow2);
                sheet.AddMergedRegion(titleRow3);

                // Rows 1 and 2 were merged across columns 0 to 5 above, so each instruction
                // sentence is written only into column 0 of its row.
                var rowHead = sheet.CreateRow(1);
                rowHead.CreateCell(0).SetCellValue("核销码一定是系统中真实存在的");

                var rowHead2 = sheet.CreateRow(2);
                rowHead2.CreateCell(0).SetCellValue("核销码对应的礼品卡必须是待发货状态");


            }
            //表头样式
            IRow row1 = tSheet.CreateRow(0);
            row1.HeightInPoints = 25;
            row1.CreateCell(0).SetCellValue(title);
            ICellStyle headStyle = wb.CreateCellStyle();
            headStyle.Alignment = HorizontalAlignment.Center;//水平居中
            IFont font = wb.CreateFont();
            // This title uses 14 points, smaller than the 20 points used by the other templates.
            font.FontHeightInPoints = 14;
            font.IsBold = true;
            headStyle.SetFont(font);
            row1.GetCell(0).CellStyle = headStyle;
            // The merge runs to head.Count - 1, so the title spans exactly the header columns.
            // Example: 4 headers merge columns 0 to 3.
            tSheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, head.Count - 1));
            // Delivery headers are on row 1 because this template has no remark row.
            IRow row = tSheet.CreateRow(1);
            row.Height = 400;
            // Header columns follow the enumeration order of head, starting at column 0.
            int columnIndex = 0;

            //必填项字体
            IFont redFont = wb.CreateFont();
            redFont.IsBold = true;
            redFont.Color = (short)FontColor.Red;
            var cellStyle11 = wb.CreateCellStyle();
            cellStyle11.SetFont(redFont);
            foreach (var h in head)
            {
                var cell = row.CreateCell(columnIndex);
                // As in the other templates, only the value 1 marks a required column. That column
                // gets a leading * and red bold text.
                if (h.Value == 1)
                {
                    cell.SetCellValue($"*{h.Key}");
                    cell.CellStyle = RedTextStyle(wb);
                }
                else
                {
                    cell.SetCellValue(h.Key);
                    cell.CellStyle = NormalTextStyle(wb);
                }
                // 10500 units is about 41 characters.
                tSheet.SetColumnWidth(columnIndex, 10500);
                columnIndex++;
            }
            byte[] ba;
            using (MemoryStream ms = new MemoryStream())
            {
                wb.Write(ms);
                ba = ms.GetBuffer();
                wb.Close();
            }
            return ba;
        }






        /// <summary>
        /// 商品字段录入说明
        /// </summary>
        /// <param name="head"></param>
        /// <param name="title"></param>
        /// <param name="goodsClass"></param>
        /// <param name="supplier"></param>
        /// <param name="sheetName"></param>
        /// <returns></returns>
        public static byte[] GoodsFieldToExcel(Dictionary<string, int> head, string title, List<ZtreeBaseModel> goodsClass, List<SupplierInfoSelDto> supplier, Dictionary<string, string> vaildRule,string sheetName = "", string remark = "")
        {
            // Builds the goods import template. The instruction sheet has three sections side by
            // side: categories in columns 0 and 1, suppliers in 3 and 4, and rules in 6 and 7.
            // Each section has its heading in row 0, its labels in row 1 and its data from row 2.
            IWorkbook wb = new HSSFWorkbook();
            sheetName = string.IsNullOrEmpty(sheetName) ? "sheet1" : sheetName;
            ISheet tSheet = wb.CreateSheet(sheetName);
            ISheet sheet = wb.CreateSheet("导入说明");
            var titleRow = sheet.CreateRow(0);
            var titleRow1 = titleRow.CreateCell(0); titleRow1.SetCellValue("商品分类");
            var titleRow2 = titleRow.CreateCell(3); titleRow2.SetCellValue("供应商");
            var titleRow3 = titleRow.CreateCell(6); titleRow3.SetCellValue("字段录入说明");
            titleRow1.CellStyle = TitleStyle(wb);//表头水平居中
            titleRow2.CellStyle = TitleStyle(wb);
            titleRow3.CellStyle = TitleStyle(wb);

            // Each merge covers the two columns of one section. Columns 2 and 5 stay empty as gaps
            // between the sections.
            CellRangeAddress titleRangeAddress = new CellRangeAddress(0, 0, 0, 1);
            CellRangeAddress contentRangeAddress1 = new CellRangeAddress(0, 0, 3, 4);
            CellRangeAddress contentRangeAddress2 = new CellRangeAddress(0, 0, 6, 7);

            sheet.AddMergedRegion(titleRangeAddress);
            sheet.AddMergedRegion(contentRangeAddress1);
            sheet.AddMergedRegion(contentRangeAddress2);

            var rowHeader = sheet.CreateRow(1);
            rowHeader.CreateCell(0).SetCellValue("分类名称");
            rowHeader.CreateCell(1).SetCellValue("编号");
            rowHeader.CreateCell(3).SetCellValue("供应商名称");
            rowHeader.CreateCell(4).SetCellValue("编号");
            rowHeader.CreateCell(6).SetCellValue("名称");
            rowHeader.CreateCell(7).SetCellValue("录入规则");

            // Columns 2 and 5 keep the default width, and the rule text column 7 gets 60
            // characters.
            sheet.SetColumnWidth(0, 256 * 30);
            sheet.SetColumnWidth(1, 256 * 30);
            sheet.SetColumnWidth(3, 256 * 30);
            sheet.SetColumnWidth(4, 256 * 30);
            sheet.SetColumnWidth(6, 256 * 30);
            sheet.SetColumnWidth(7, 256 * 60);

            int rowIndex = 2;//忽略表头
            var cellStyle1 = wb.CreateCellStyle();
            var format = wb.CreateDataFormat();
            cellStyle1.DataFormat = format.GetFormat("text");
            // Categories create rows 2 onward. The supplier and rule loops then reuse these rows
            // rather than replacing them.
            foreach (var c in goodsClass)
            {
                var row = sheet.CreateRow(rowIndex);
                row.CreateCell(0).SetCellValue(c.name);
                row.CreateCell(1).SetCellValue(c.id);
                row.GetCell(1).CellStyle = cellStyle1;
                rowIndex++;
            }
            // The supplier list restarts at row 2 on its own counter, so supplier k sits beside
            // category k no matter how long either list is.
            int rowIndex2 = 2;//忽略表头
            foreach (var s in supplier)
            {
                // Suppliers fill the same rows as the categories, and a row is created only past
                // the end of the category list.
                var row = sheet.GetRow(rowIndex2);
                if (row == null)
                {
                    row = sheet.CreateRow(rowIndex2);
                }
                // Only columns 3 and 4 are written, which leaves the category cells of a shared
                // row in place.
                row.CreateCell(3).SetCellValue(s.Name);
                row.CreateCell(4).SetCellValue(s.Id);
                // This applies the text format to column 1 of a shared row again, which has no
                // effect on supplier cells.
                if (row.GetCell(1) != null)
                {
                    row.GetCell(1).CellStyle = cellStyle1;
                }
                rowIndex2++;
            }

            //添加规则
            int ssIndex = 2;
            foreach (var dic in vaildRule)
            {
                // Rules reuse the category and supplier rows starting at row 2.
                var row = sheet.GetRow(ssIndex);
                if (row == null)
                {
                    row = sheet.CreateRow(ssIndex);
                }
                row.CreateCell(6).SetCellValue(dic.Key);
                row.CreateCell(7).SetCellValue(dic.Value);
                ssIndex++;
            }
            // The template sheet is built the same way as in the member template: title at row 0,
            // remark at row 1 and starred headers at row 2.
            IRow row1 = tSheet.CreateRow(0);
            row1.HeightInPoints = 25;
            row1.CreateCell(0).SetCellValue(title);
            //表头样式
            ICellStyle headStyle = wb.CreateCellStyle();
            headStyle.Alignment = HorizontalAlignment.Center;
            IFont font = wb.CreateFont();
            font.FontHeightInPoints = 20;
            font.IsBold = true;
            headStyle.SetFont(font);
            row1.GetCell(0).CellStyle = headStyle;

            // The title merge spans the header columns, 0 to head.Count - 1.
            tSheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, head.Count - 1));

            //文本样式
            ICellStyle remarkStyle = wb.CreateCellStyle();
            remarkStyle.Alignment = HorizontalAlignment.Left;
            IFont remarkFont = wb.CreateFont();
            remarkFont.IsBold = true;
            remarkFont.Color = (short)FontColor.Red;
            remarkFont.FontHeightInPoints = 11;
            remarkStyle.SetFont(remarkFont);
            var remarkRow = tSheet.CreateRow(1);
            var remarkCell = remarkRow.CreateCell(0);
            remarkCell.CellStyle = remarkStyle;
            remarkCell.SetCellValue(remark);
            // The remark band is merged to the same width as the title so that both stretch over
            // the template.
            tSheet.AddMergedRegion(new CellRangeAddress(1, 1, 0, head.Count - 1));

            IRow headRow = tSheet.CreateRow(2);
            headRow.Height = 400;
            int columnIndex = 0;

            //必填项字体
            IFont redFont = wb.CreateFont();
            redFont.IsBold = true;
            redFont.Color = (short)FontColor.Red;
            var cellStyle = wb.CreateCellStyle();
            cellStyle.SetFont(redFont);
            foreach (var h in head)
            {
                var cell = headRow.CreateCell(columnIndex);
                if (h.Value == 1)
                {
                    cell.SetCellValue($"*{h.Key}");
                    cell.CellStyle = RedTextStyle(wb);
                }
                else
                {
                    cell.SetCellValue(h.Key);
                    cell.CellStyle = NormalTextStyle(wb);
                }
                // Template header columns here are 14 characters wide.
                tSheet.SetColumnWidth(columnIndex, 256 * 14);
                columnIndex++;
            }
            byte[] ba;
            using (MemoryStream ms = new MemoryStream())
            {
                wb.Write(ms);
                ba = ms.GetBuffer();
                wb.Close();
            }
            return ba;
        }

        /// <summary>
        /// 规格字段录入说明
        /// </summary>
        /// <param name="head"></param>
        /// <param name="title"></param>
        /// <param name="goodsClass"></param>
        /// <param name="sheetName"></param>
        /// <returns></returns>
        public static byte[] GoodsSpecFieldToExcel(Dictionary<string, int> head, string title, List<ZtreeBaseModel> goodsClass, Dictionary<string, string> vaildRule, List<GoodsSpecsKeyInputDto> goodsSpecsKey, List<GoodsSpecsValueInputDto> goodsSpecsValue, string sheetName = "", string remark = "")
        {
            // Builds the spec import template. The instruction sheet has categories in columns 0
            // and 1, rules in 5 and 6, and spec names with their allowed values in 9 and 10. All
            // three sections start on row 2 and share rows through GetRow.
            IWorkbook wb = new HSSFWorkbook();
            sheetName = string.IsNullOrEmpty(sheetName) ? "sheet1" : sheetName;
            ISheet tSheet = wb.CreateSheet(sheetName);
            ISheet sheet = wb.CreateSheet("导入说明");
            var titleRow = sheet.CreateRow(0);
            var titleRow1 = titleRow.CreateCell(0); titleRow1.SetCellValue("商品分类");
            var titleRow2 = titleRow.CreateCell(5); titleRow2.SetCellValue("字段录入说明");
            var titleRow3 = titleRow.CreateCell(9); titleRow3.SetCellValue("规格属性");
            titleRow1.CellStyle = TitleStyle(wb);//表头水平居中
            titleRow2.CellStyle = TitleStyle(wb);
            titleRow3.CellStyle = TitleStyle(wb);

            // The three headings are each merged over two columns: 0 to 1, 5 to 6 and 9 to 10.
            CellRangeAddress titleRangeAddress = new CellRangeAddress(0, 0, 0, 1);
            CellRangeAddress contentRangeAddress1 = new CellRangeAddress(0, 0, 5, 6);
            CellRangeAddress contentRangeAddress2 = new CellRangeAddress(0, 0, 9, 10);

            sheet.AddMergedRegion(titleRangeAddress);
            sheet.AddMergedRegion(contentRangeAddress1);
            sheet.AddMergedRegion(contentRangeAddress2);

            var rowHeader = sheet.CreateRow(1);
            rowHeader.CreateCell(0).SetCellValue("分类名称");
            rowHeader.CreateCell(1).SetCellValue("编号");
            rowHeader.CreateCell(5).SetCellValue("名称");
            rowHeader.CreateCell(6).SetCellValue("录入规则");
            rowHeader.CreateCell(9).SetCellValue("规格");
            rowHeader.CreateCell(10).SetCellValue("规格值");
            sheet.SetColumnWidth(0, 256 * 30);
            sheet.SetColumnWidth(1, 256 * 30);
            sheet.SetColumnWidth(5, 256 * 30);
            sheet.SetColumnWidth(6, 256 * 60);
            // Both spec columns get 60 characters because one cell can hold every value of a spec
            // joined together.
            sheet.SetColumnWidth(9, 256 * 60);
            sheet.SetColumnWidth(10, 256 * 60);
            int rowIndex = 2;//忽略表头
            var cellStyle1 = wb.CreateCellStyle();
            var format = wb.CreateDataFormat();
            cellStyle1.DataFormat = format.GetFormat("text");
            foreach (var c in goodsClass)
            {
                var row = sheet.CreateRow(rowIndex);
                row.CreateCell(0).SetCellValue(c.name);
                row.CreateCell(1).SetCellValue(c.id);
                row.GetCell(1).CellStyle = cellStyle1;
                rowIndex++;
            }

            //添加规则
            int ssIndex = 2;
            foreach (var dic in vaildRule)
            {
                // Rules fill columns 5 and 6 of the category rows, or of new rows past them.
                var row = sheet.GetRow(ssIndex);
                if (row == null)
                {
                    row = sheet.CreateRow(ssIndex);
                }
                row.CreateCell(5).SetCellValue(dic.Key);
                row.CreateCell(6).SetCellValue(dic.Value);
                ssIndex++;
            }

            // The spec list keeps its own counter from row 2, so spec k shares a row with category
            // k and rule k.
            int ssIndex2 = 2;
            foreach (var item in goodsSpecsKey)
            {
                // Specs fill columns 9 and 10 from row 2, sharing rows with categories and rules.
                var row = sheet.GetRow(ssIndex2);
                if (row == null)
                {
                    row = sheet.CreateRow(ssIndex2);
                }
                // Each spec gets one row whether or not it has any values.
                row.CreateCell(9).SetCellValue(item.SpecsName);
                string specsValue = string.Empty;
                if (goodsSpecsValue != null)
                {
                    // All values of a spec are joined with "|" into one cell. Example: values S, M
                    // and L give "S|M|L". With no matching values or a null list, the cell is
                    // empty.
                    specsValue = goodsSpecsValue.Where(p => p.SpecsId == item.Id).Select(p => p.SpecsValue).Join("|");
                }
                // The value cell is always created, so a spec without values still shows an empty
                // cell in column 10.
                row.CreateCell(10).SetCellValue(specsValue);
                ssIndex2++;
            }

            // The template sheet follows the same layout as the other templates: title, remark,
            // then starred headers on row 2.
            IRow row1 = tSheet.CreateRow(0);
            row1.HeightInPoints = 25;
            row1.CreateCell(0).SetCellValue(title);
            //表头样式
            ICellStyle headStyle = wb.CreateCellStyle();
            headStyle.Alignment = HorizontalAlignment.Center;
            IFont font = wb.CreateFont();
            font.FontHeightInPoints = 20;
            font.IsBold = true;
            headStyle.SetFont(font);
            row1.GetCell(0).CellStyle = headStyle;

            tSheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, head.Count - 1));

            //文本样式
            ICellStyle remarkStyle = wb.CreateCellStyle();
            remarkStyle.Alignment = HorizontalAlignment.Left;
            IFont remarkFont = wb.CreateFont();
            remarkFont.IsBold = true;
            remarkFont.Color = (short)FontColor.Red;
            remarkFont.FontHeightInPoints = 11;
            remarkStyle.SetFont(remarkFont);
            var remarkRow = tSheet.CreateRow(1);
            var remarkCell = remarkRow.CreateCell(0);
            remarkCell.CellStyle = remarkStyle;
            remarkCell.SetCellValue(remark);
            tSheet.AddMergedRegion(new CellRangeAddress(1, 1, 0, head.Count - 1));

            IRow headRow = tSheet.CreateRow(2);
            headRow.Height = 400;
            int columnIndex = 0;

            //必填项字体
            IFont redFont = wb.CreateFont();
            redFont.IsBold = true;
            redFont.Color = (short)FontColor.Red;
            var cellStyle = wb.CreateCellStyle();
            cellStyle.SetFont(redFont);
            foreach (var h in head)
            {
                var cell = headRow.CreateCell(columnIndex);
                if (h.Value == 1)
                {
                    cell.SetCellValue($"*{h.Key}");
                    cell.CellStyle = RedTextStyle(wb);
                }
                else
                {
                    cell.SetCellValue(h.Key);
                    cell.CellStyle = NormalTextStyle(wb);
                }
                // Each template header column is 14 characters wide.
                tSheet.SetColumnWidth(columnIndex, 256 * 14);
                columnIndex++;
            }
            byte[] ba;
            using (MemoryStream ms = new MemoryStream())
            {
                wb.Write(ms);
                ba = ms.GetBuffer();
                wb.Close();
            }
            return ba;
        }


        #region 所有的母表导出
        /// <summary>
        /// 将List数据按照表头结构写入xls，返回文件字节，每个sheet最多65500行，超出自动新建sheet
        /// </summary>
        /// <typeparam name="T">传入的List元素数据模型，和模板结构相匹配</typeparam>
        /// <param name="data">传入的List元素数据，要求表头结构和模板结构一致</param>
        /// <param name="head">模板中的表头的Name名称</param>
        /// <param name="date">传入导出表头</param>
        /// <param name="sheetName">传入导出的sheet名称，如果不传默认生成sheet1</param>
        /// <returns>输入</returns>
        public static byte[] ExportToExcel<T>(List<T> data, string head, string date, string sheetName, string softModuleJson = "", bool IsStaffCommission = false)
        {
            // Exports any list by reflection. Each item becomes a row. Column 0 holds a running
            // number from 1, and each later column holds one string, decimal or int property
            // without IgnoreAttribute, other than Id, in the order GetProperties returns them.
            // softModuleJson is searched as plain text for module keys, and a key missing from a
            // non-empty string hides the matching properties. An empty string hides only
            // GoodsTimeDetailID.
            IWorkbook wb = new HSSFWorkbook();
            // The sheetName argument is overwritten, so exported sheets are always named sheet1,
            // sheet2 and so on.
            sheetName = "sheet1";
            ISheet sheet = wb.CreateSheet(sheetName);
            // sheetCount names rollover sheets. rowIndex is the next row to write on the current
            // sheet, where 0 means the sheet has no title yet. index is the number shown in column
            // 0.
            int sheetCount = 1;
            int rowIndex = 0;
            int index = 1;
            // The property list is built once, from the runtime type of the first item. It is then
            // reused for every row and every sheet, so all columns come from that one list.
            PropertyInfo[] oProps = null;


            // The three styles are created once per workbook and shared by every cell on every
            // sheet.
            ICellStyle iCellStyle = Getcellstyle(wb, "");//内容样式
            ICellStyle iCellStyle2 = Getcellstyle(wb, "head");//抬头样式
            ICellStyle iCellStyle3 = Getcellstyle(wb, "title");//标题样式
            // With empty data, oProps stays null and no rows are written. The workbook then has
            // one empty sheet.
            foreach (var r in data)
            {
                if (oProps == null)
                {
                    //如果是在点养员工，员工提成，赠送金额养车项目字段不导出
                    if (!string.IsNullOrWhiteSpace(softModuleJson) && !softModuleJson.Contains("oils.oilsaccount") && !softModuleJson.Contains("member.account.giveaccount"))
                    {
                        // This runs only when softModuleJson is non-empty and lacks both
                        // oils.oilsaccount and member.account.giveaccount. It drops AccountType
                        // and leaves oProps set for the oil filter just below, which narrows it
                        // further.
                        oProps = r.GetType().GetProperties().Where(p => p.Name != "AccountType").ToArray();//赠送账户字段
                    }
                    if (!string.IsNullOrWhiteSpace(softModuleJson) && !softModuleJson.Contains("oils.oilsaccount"))
                    {
                        // The ?? keeps the AccountType removal when the branch above ran.
                        // Otherwise it starts from the full property list.
                        oProps = (oProps ?? r.GetType().GetProperties()).Where(p => p.Name != "PetrolMoney" && p.Name != "DieselOilMoney" && p.Name != "NaturalGasMoney").ToArray();//油品钱包  柴油钱包 天然气钱包 不导出不导出
                    }
                    else if (!string.IsNullOrWhiteSpace(softModuleJson) && !softModuleJson.Contains("member.account.giveaccount"))
                    {
                        // This branch is reached only when oils.oilsaccount is present and
                        // member.account.giveaccount is missing. Nothing has filtered oProps
                        // before it, so it starts from the full property list.
                        oProps = r.GetType().GetProperties().Where(p => p.Name != "GiveMoney" && p.Name != "Give_ConsumeMoney" && p.Name != "Give_RechargeCountMoney" && p.Name != "Give_TopUpMoney" && p.Name != "Give_SettlementMoney").ToArray();
                    }
                    else
                    {
                        // This branch is reached when softModuleJson is empty or contains
                        // oils.oilsaccount and member.account.giveaccount. It keeps every
                        // property.
                        oProps = r.GetType().GetProperties();
                    }
                    // This narrows the list further when giveaccount is missing, keeping the
                    // earlier filters.
                    if (!string.IsNullOrWhiteSpace(softModuleJson) && !softModuleJson.Contains("member.account.giveaccount"))
                    {
                        oProps = oProps.Where(p => p.Name != "MemCapitalMoney" && p.Name != "MemGivenMoney" && p.Name != "TopUpCapital" && p.Name != "TopUpGiven").ToArray();
                    }
                    if (!string.IsNullOrWhiteSpace(softModuleJson) && !softModuleJson.Contains("h5.cashier.venueconsume"))
                    {
                        // A missing h5.cashier.venueconsume key removes the OffVenueS column.
                        oProps = oProps.Where(p => p.Name != "OffVenueS").ToArray();
                    }

                    if (!string.IsNullOrWhiteSpace(softModuleJson))
                    {
                        // The oil totals are dropped unless both the h5 and app oil-consume
                        // modules are present.
                        if (!softModuleJson.Contains("h5.cashier.oliconsume") || !softModuleJson.Contains("app.cashier.oliconsume"))
                        {
                            oProps = oProps.Where(p => p.Name != "OnOilS" && p.Name != "OffOilS" && p.Name != "SumOilS").ToArray();
                        }
                    }

                    // This filter always runs, whatever modules are enabled.
                    oProps = oProps.Where(p => p.Name != "GoodsTimeDetailID").ToArray(); //过滤掉时长商品ID


                }


                // rowIndex is 0 only on the first item of each sheet, so the title and headers are
                // written once per sheet.
                if (rowIndex == 0)
                {
                    // Ignored properties are counted over the filtered list so that the merge
                    // width below matches the columns that are actually filtered in.
                    var totalIngoreAttributeCount = 0;
                    foreach (PropertyInfo pi in oProps)
                    {
                        IgnoreAttribute[] ignoreAttributes = (IgnoreAttribute[])pi.GetCustomAttributes(typeof(IgnoreAttribute), false);
                        if (ignoreAttributes != null && ignoreAttributes.Length > 0)
                        {
                            totalIngoreAttributeCount++;
                        }
                    }
                    // This is the last column index for the merged title and date rows, not a
                    // column count. Column 0 holds the row number, so the data columns end at
                    // index "remaining properties". Example: 8 properties, one of them Id and one
                    // with IgnoreAttribute, give 8 - 1 - 1 = 6, so the merge covers columns 0 to
                    // 6. Properties of other types are still counted here even though the content
                    // rows skip them.
                    var length = oProps.Length - totalIngoreAttributeCount;
                    if (oProps.Any(p => p.Name == "Id"))
                    {
                        length = oProps.Length - 1 - totalIngoreAttributeCount;
                    }

                    //表头
                    sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, length));
                    IRow row1 = sheet.CreateRow(0);
                    // 900 twentieths of a point gives a 45-point title row, which fits the
                    // 20-point head style.
                    row1.Height = 900;
                    ICell headCell = row1.CreateCell(0);
                    headCell.CellStyle = iCellStyle2;
                    // The head argument is the report title written in the merged row 0.
                    headCell.SetCellValue(head);


                    //非必填导出的
                    if (!string.IsNullOrWhiteSpace(date))
                    {
                        // The date row is merged to the same last column as the title. 484
                        // twentieths of a point gives a row about 24 points tall.
                        sheet.AddMergedRegion(new CellRangeAddress(1, 1, 0, length));
                        IRow row6 = sheet.CreateRow(1);
                        row6.Height = 484;
                        ICell cell1 = row6.CreateCell(0);
                        cell1.CellStyle = iCellStyle;
                        cell1.SetCellValue($"{date}");


                        // Staff commission needs a date. Without one, the single-row header path
                        // is used.
                        if (IsStaffCommission)
                        {
                            #region  报表导出员工提成，单独处理表头，加工合并单元格

                            //表头
                            IRow row = sheet.CreateRow(2);
                            // On the staff commission path, row 2 uses the content style for its
                            // 序号 cell and row 3 uses the grey title style. The merge after the
                            // loop joins them into one cell.
                            row.Height = 484;
                            ICell row5cell1 = row.CreateCell(0);//序号
                            row5cell1.CellStyle = iCellStyle;
                            row5cell1.SetCellValue("序号");

                            //添加标题栏
                            IRow row2 = sheet.CreateRow(3);
                            row2.Height = 400;
                            ICell headCell1 = row2.CreateCell(0);
                            headCell1.CellStyle = iCellStyle3;
                            headCell1.SetCellValue("序号");

                            int columnt_index = 1;//设置下标索引
                            // The lower header row (row 3) is passed first and the upper row (row
                            // 2) last. In SetStaffCommissionTitle, "Top" cells therefore land in
                            // row 3 and "Bottom" cells in row 2.
                            SetStaffCommissionTitle(sheet, oProps, row2, wb, columnt_index, iCellStyle, row);


                            // Staff commission uses two header rows, 2 and 3, so data starts on
                            // row 4.
                            rowIndex = 4;//内容头部就是第五行
                            #endregion
                        }
                        else
                        {
                            //表头
                            IRow row = sheet.CreateRow(2);
                            row.Height = 400;
                            ICell headCell1 = row.CreateCell(0);
                            headCell1.CellStyle = iCellStyle3;
                            headCell1.SetCellValue("序号");

                            int columnt_index = 1;//设置下标索引
                            // SetTitle writes headers from column 1 with the same type, Id and
                            // IgnoreAttribute tests that the content loop uses. Header k and value
                            // k therefore land in the same column.
                            SetTitle(sheet, oProps, row, wb, columnt_index, iCellStyle3);
                            rowIndex = 3;//内容头部就是第四行
                        }
                    }
                    else
                    {
                        //表头
                        IRow row = sheet.CreateRow(1);
                        row.Height = 400;
                        ICell headCell1 = row.CreateCell(0);
                        headCell1.CellStyle = iCellStyle3;
                        headCell1.SetCellValue("序号");

                        int columnt_index = 1;//设置下标索引
                        SetTitle(sheet, oProps, row, wb, columnt_index, iCellStyle3);
                        rowIndex = 2;
                    }
                }
                //内容部分
                IRow row3 = sheet.CreateRow(rowIndex);
                // The running number is written as a number. Every property value below is written
                // as text.
                row3.CreateCell(0).SetCellValue(index);
                row3.GetCell(0).CellStyle = iCellStyle;
                // columnIndex moves only when a cell is written. Skipped properties leave no gap,
                // and the column order matches SetTitle.
                int columnIndex = 1;
                foreach (PropertyInfo p in oProps)
                {
                    //忽略掉主键属性
                    if (!p.Name.Equals("Id"))
                    {
                        // Only string, decimal and int properties are exported. The same rule in
                        // SetTitle keeps headers and values aligned.
                        if (p.PropertyType == typeof(string) || p.PropertyType == typeof(decimal) || p.PropertyType == typeof(int))
                        {
                            // The attribute check comes after the type check, so IgnoreAttribute
                            // only matters on string, decimal and int properties.
                            IgnoreAttribute[] ignoreAttributes = (IgnoreAttribute[])p.GetCustomAttributes(typeof(IgnoreAttribute), false);
                            if (ignoreAttributes == null || ignoreAttributes.Length == 0)
                            {

                                ICell cell = row3.CreateCell(columnIndex);
                                cell.CellStyle = iCellStyle;
                                // A null value becomes an empty cell, and every value is written
                                // as text.
                                string value = p.GetValue(r, null) == null ? "" : p.GetValue(r, null).ToString();
                                cell.SetCellValue(value);
                                columnIndex++;
                            }
                        }
                    }
                }
                // Both counters advance after the row is written. The rollover test below
                // therefore sees the row index that the next item would use.
                index++;
                rowIndex++;
                // An .xls sheet holds at most 65536 rows, so the export moves on to a new sheet at
                // 65500. rowIndex goes back to 0 so that the next item rebuilds the title and
                // header rows on the new sheet. The row number restarts at 1 on each sheet.
                if (rowIndex == 65500)
                {
                    // A new sheet is started as soon as the last written row reaches index 65499.
                    // If the data runs out at exactly this point, the new sheet stays empty.
                    sheetCount++;
                    sheetName = "sheet" + sheetCount.ToString();
                    sheet = wb.CreateSheet(sheetName);
                    rowIndex = 0;
                    index = 1;
                }
            }
            if (IsStaffCommission)
            {
                #region  报表导出员工提成，单独处理序号表头
                // This merge joins the two row-number header rows on the sheet that is current
                // after the loop, which is the last sheet when the export ran past 65500 rows.
                CellRangeAddress cr = new CellRangeAddress(2, 3, 0, 0);
                // On the staff commission path, column 0 of rows 2 and 3 becomes one cell holding
                // 序号.
                sheet.AddMergedRegion(cr);
                #endregion 
            }
            byte[] ba;
            using (MemoryStream ms = new MemoryStream())
            {
                wb.Write(ms);
                ba = ms.GetBuffer();
                wb.Close();
            }
            return ba;
        }

        /// <summary>
        /// 报表导出 商品汇总
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data"></param>
        /// <param name="head"></param>
        /// <param name="date"></param>
        /// <param name="sheetName"></param>
        /// <param name="softModuleJson"></param>
        /// <returns></returns>
        public static byte[] SumGoodsExportToExcel<T>(List<T> data, string head, string date, string sheetName, string softModuleJson = "", bool IsStaffCommission = false)
        {
            // Uses the same reflection layout as ExportToExcel and adds a total row. Number and
            // TotalMoney are parsed and summed while rows are written, then placed under their
            // columns after the last row. Its module filters are narrower than in ExportToExcel.
            IWorkbook wb = new HSSFWorkbook();
            sheetName = "sheet1";
            ISheet sheet = wb.CreateSheet(sheetName);
            int sheetCount = 1;
            int rowIndex = 0;
            int index = 1;
            PropertyInfo[] oProps = null;


            ICellStyle iCellStyle = Getcellstyle(wb, "");//内容样式
            ICellStyle iCellStyle2 = Getcellstyle(wb, "head");//抬头样式
            ICellStyle iCellStyle3 = Getcellstyle(wb, "title");//标题样式

            // The running sums cover every item in data, across all sheets.
            decimal isNumber = 0;
            decimal isTotalMoney = 0;

            foreach (var r in data)
            {
                if (oProps == null)
                {
                    //如果是在点养员工，员工提成，赠送金额养车项目字段不导出
                    if (!string.IsNullOrWhiteSpace(softModuleJson) && !softModuleJson.Contains("oils.oilsaccount") && !softModuleJson.Contains("member.account.giveaccount"))
                    {
                        // The module filters match ExportToExcel up to this point, but the
                        // MemCapital, OffVenueS, oil total and GoodsTimeDetailID filters are not
                        // applied in this export.
                        oProps = r.GetType().GetProperties().Where(p => p.Name != "AccountType").ToArray();//赠送账户字段
                    }
                    if (!string.IsNullOrWhiteSpace(softModuleJson) && !softModuleJson.Contains("oils.oilsaccount"))
                    {
                        oProps = (oProps ?? r.GetType().GetProperties()).Where(p => p.Name != "PetrolMoney" && p.Name != "DieselOilMoney" && p.Name != "NaturalGasMoney").ToArray();//油品钱包  柴油钱包 天然气钱包 不导出不导出
                    }
                    else if (!string.IsNullOrWhiteSpace(softModuleJson) && !softModuleJson.Contains("member.account.giveaccount"))
                    {
                        oProps = r.GetType().GetProperties().Where(p => p.Name != "GiveMoney" && p.Name != "Give_ConsumeMoney" && p.Name != "Give_RechargeCountMoney" && p.Name != "Give_TopUpMoney" && p.Name != "Give_SettlementMoney").ToArray();
                    }
                    else
                    {
                        oProps = r.GetType().GetProperties();
                    }
                    // In the summary exports, a missing venue module removes Remark rather than
                    // OffVenueS.
                    if (!string.IsNullOrWhiteSpace(softModuleJson) && !softModuleJson.Contains("h5.cashier.venueconsume"))
                    {
                        oProps = oProps.Where(p => p.Name != "Remark").ToArray();
                    }

                }
                // rowIndex is 0 on the first item and again after each rollover, so every sheet
                // gets its own title, date and header rows.
                if (rowIndex == 0)
                {
                    var totalIngoreAttributeCount = 0;
                    foreach (PropertyInfo pi in oProps)
                    {
                        IgnoreAttribute[] ignoreAttributes = (IgnoreAttribute[])pi.GetCustomAttributes(typeof(IgnoreAttribute), false);
                        if (ignoreAttributes != null && ignoreAttributes.Length > 0)
                        {
                            totalIngoreAttributeCount++;
                        }
                    }
                    // The last merged column is computed the same way as in ExportToExcel.
                    var length = oProps.Length - totalIngoreAttributeCount;
                    if (oProps.Any(p => p.Name == "Id"))
                    {
                        length = oProps.Length - 1 - totalIngoreAttributeCount;
                    }

                    //表头
                    sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, length));
                    IRow row1 = sheet.CreateRow(0);
                    row1.Height = 900;
                    ICell headCell = row1.CreateCell(0);
                    headCell.CellStyle = iCellStyle2;
                    headCell.SetCellValue(head);
                    //非必填导出的
                    if (!string.IsNullOrWhiteSpace(date))
                    {
                        sheet.AddMergedRegion(new CellRangeAddress(1, 1, 0, length));
                        IRow row6 = sheet.CreateRow(1);
                        row6.Height = 484;
                        ICell cell1 = row6.CreateCell(0);
                        cell1.CellStyle = iCellStyle;
                        cell1.SetCellValue($"{date}");


                        if (IsStaffCommission)
                        {
                            #region  报表导出员工提成，单独处理表头，加工合并单元格

                            //表头
                            IRow row = sheet.CreateRow(2);
                            row.Height = 484;
                            ICell row5cell1 = row.CreateCell(0);//序号
                            row5cell1.CellStyle = iCellStyle;
                            row5cell1.SetCellValue("序号");

                            //添加标题栏
                            IRow row2 = sheet.CreateRow(3);
                            row2.Height = 400;
                            ICell headCell1 = row2.CreateCell(0);
                            headCell1.CellStyle = iCellStyle3;
                            headCell1.SetCellValue("序号");

                            int columnt_index = 1;//设置下标索引
                            // The lower header row goes first and the upper row last, as in
                            // ExportToExcel.
                            SetStaffCommissionTitle(sheet, oProps, row2, wb, columnt_index, iCellStyle, row);


                            rowIndex = 4;//内容头部就是第五行
                            #endregion
                        }
                        else
                        {
                            //表头
                            IRow row = sheet.CreateRow(2);
                            row.Height = 400;
                            ICell headCell1 = row.CreateCell(0);
                            headCell1.CellStyle = iCellStyle3;
                            headCell1.SetCellValue("序号");

                            int columnt_index = 1;//设置下标索引
                            SetTitle(sheet, oProps, row, wb, columnt_index, iCellStyle3);
                            rowIndex = 3;//内容头部就是第四行
                        }
                    }
                    else
                    {
                        //表头
                        IRow row = sheet.CreateRow(1);
                        row.Height = 400;
                        ICell headCell1 = row.CreateCell(0);
                        headCell1.CellStyle = iCellStyle3;
                        headCell1.SetCellValue("序号");

                        int columnt_index = 1;//设置下标索引
                        SetTitle(sheet, oProps, row, wb, columnt_index, iCellStyle3);
                        rowIndex = 2;
                    }

                }
                //内容部分
                IRow row3 = sheet.CreateRow(rowIndex);
                // The running number restarts at 1 on each new sheet.
                row3.CreateCell(0).SetCellValue(index);
                row3.GetCell(0).CellStyle = iCellStyle;
                int columnIndex = 1;
                foreach (PropertyInfo p in oProps)
                {
                    //忽略掉主键属性
                    if (!p.Name.Equals("Id"))
                    {
                        if (p.PropertyType == typeof(string) || p.PropertyType == typeof(decimal) || p.PropertyType == typeof(int))
                        {
                            IgnoreAttribute[] ignoreAttributes = (IgnoreAttribute[])p.GetCustomAttributes(typeof(IgnoreAttribute), false);
                            if (ignoreAttributes == null || ignoreAttributes.Length == 0)
                            {
                                ICell cell = row3.CreateCell(columnIndex);
                                cell.CellStyle = iCellStyle;
                                string value = p.GetValue(r, null) == null ? "" : p.GetValue(r, null).ToString();
                                cell.SetCellValue(value);
                                //导出表格统计
                                if (p.Name.Equals("Number"))
                                {
                                    // The value is the ToString of the property, so a null Number
                                    // becomes "" and decimal.Parse throws. The text must also
                                    // parse under the current culture.
                                    isNumber += decimal.Parse(value);
                                }
                                if (p.Name.Equals("TotalMoney"))
                                {
                                    // TotalMoney has the same parse requirement as Number: a null
                                    // or non-numeric value throws.
                                    isTotalMoney += decimal.Parse(value);
                                }
                                columnIndex++;
                            }
                        }
                    }
                }
                index++;
                rowIndex++;
                // The rollover point is the same as in ExportToExcel.
                if (rowIndex == 65500)
                {
                    sheetCount++;
                    sheetName = "sheet" + sheetCount.ToString();
                    sheet = wb.CreateSheet(sheetName);
                    rowIndex = 0;
                    index = 1;
                }
            }

            #region 合计内容部分   
            // The total row goes on the row right after the last data row of the current sheet. It
            // sums over all rows, including earlier sheets.
            IRow rowHj = sheet.CreateRow(rowIndex);
            //内容部分
            int columnIndexHj = 0;
            // With empty data, oProps is null and this walks an empty array. The total row is then
            // a blank row 0 on sheet1.
            foreach (PropertyInfo p in oProps ?? new PropertyInfo[0])
            {
                // columnIndexHj starts at 0 and counts every property without IgnoreAttribute,
                // including Id and properties of other types, which the content rows skip.
                // Example: with Id first and only string, decimal or int properties after it, Id
                // takes index 0 and the property at position k lands in column k, the same as in
                // the content rows.
                IgnoreAttribute[] ignoreAttributes = (IgnoreAttribute[])p.GetCustomAttributes(typeof(IgnoreAttribute), false);
                if (ignoreAttributes == null || ignoreAttributes.Length == 0)
                {
                    // The 合计 label goes in the GoodsCode column.
                    if (p.Name.Equals("GoodsCode"))
                    {
                        ICell cell = rowHj.CreateCell(columnIndexHj);
                        cell.CellStyle = iCellStyle;
                        cell.SetCellValue("合计");
                    }
                    if (p.Name.Equals("Number"))
                    {
                        ICell cell = rowHj.CreateCell(columnIndexHj);
                        cell.CellStyle = iCellStyle;
                        // The sum is written with trailing zeros removed by RemoveZero.
                        cell.SetCellValue(isNumber.RemoveZero());
                    }
                    if (p.Name.Equals("TotalMoney"))
                    {
                        ICell cell = rowHj.CreateCell(columnIndexHj);
                        cell.CellStyle = iCellStyle;
                        cell.SetCellValue(isTotalMoney.RemoveZero());
                    }
                    columnIndexHj++;
                }
            }
            #endregion


            // The 序号 merge is applied to the sheet that is current after the loop.
            if (IsStaffCommission)
            {
                #region  报表导出员工提成，单独处理序号表头
                CellRangeAddress cr = new CellRangeAddress(2, 3, 0, 0);
                sheet.AddMergedRegion(cr);
                #endregion 
            }
            byte[] ba;
            using (MemoryStream ms = new MemoryStream())
            {
                wb.Write(ms);
                ba = ms.GetBuffer();
                wb.Close();
            }
            return ba;
        }


        /// <summary>
        /// 报表 商品销售明细导出
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data"></param>
        /// <param name="head"></param>
        /// <param name="date"></param>
        /// <param name="sheetName"></param>
        /// <returns></returns>
        public static byte[] SumGoodsSalesDetailsExportToExcel<T>(List<T> data, string head, string date, string sheetName, string softModuleJson = "", bool IsStaffCommission = false)
        {
            // Uses the same layout as the goods summary export. It sums seven properties (Number,
            // TotalMoney, PrefMoney, PaidMoney, RefundableQty, DiscountAmount and CouponAmount)
            // and places 合计 under BillCode.
            IWorkbook wb = new HSSFWorkbook();
            sheetName = "sheet1";
            ISheet sheet = wb.CreateSheet(sheetName);
            int sheetCount = 1;
            int rowIndex = 0;
            int index = 1;
            PropertyInfo[] oProps = null;


            ICellStyle iCellStyle = Getcellstyle(wb, "");//内容样式
            ICellStyle iCellStyle2 = Getcellstyle(wb, "head");//抬头样式
            ICellStyle iCellStyle3 = Getcellstyle(wb, "title");//标题样式

            // Each sum has its own accumulator. Every accumulator adds up that property over all
            // rows of all sheets.
            decimal isNumber = 0;
            decimal isTotalMoney = 0;
            decimal isPrefMoney = 0;
            decimal isPaidMoney = 0;
            decimal isRefundableQty = 0;
            decimal isDiscountAmount = 0;
            decimal isCouponAmount = 0;

            foreach (var r in data)
            {
                if (oProps == null)
                {
                    //如果是在点养员工，员工提成，赠送金额养车项目字段不导出
                    if (!string.IsNullOrWhiteSpace(softModuleJson) && !softModuleJson.Contains("oils.oilsaccount") && !softModuleJson.Contains("member.account.giveaccount"))
                    {
                        oProps = r.GetType().GetProperties().Where(p => p.Name != "AccountType").ToArray();//赠送账户字段
                    }
                    if (!string.IsNullOrWhiteSpace(softModuleJson) && !softModuleJson.Contains("oils.oilsaccount"))
                    {
                        oProps = (oProps ?? r.GetType().GetProperties()).Where(p => p.Name != "PetrolMoney" && p.Name != "DieselOilMoney" && p.Name != "NaturalGasMoney").ToArray();//油品钱包  柴油钱包 天然气钱包 不导出不导出
                    }
                    else if (!string.IsNullOrWhiteSpace(softModuleJson) && !softModuleJson.Contains("member.account.giveaccount"))
                    {
                        oProps = r.GetType().GetProperties().Where(p => p.Name != "GiveMoney" && p.Name != "Give_ConsumeMoney" && p.Name != "Give_RechargeCountMoney" && p.Name != "Give_TopUpMoney" && p.Name != "Give_SettlementMoney").ToArray();
                    }
                    else
                    {
                        oProps = r.GetType().GetProperties();
                    }
                    // As in the goods summary, a missing h5.cashier.venueconsume key removes
                    // Remark.
                    if (!string.IsNullOrWhiteSpace(softModuleJson) && !softModuleJson.Contains("h5.cashier.venueconsume"))
                    {
                        oProps = oProps.Where(p => p.Name != "Remark").ToArray();
                    }

                }
                if (rowIndex == 0)
                {
                    var totalIngoreAttributeCount = 0;
                    foreach (PropertyInfo pi in oProps)
                    {
                        IgnoreAttribute[] ignoreAttributes = (IgnoreAttribute[])pi.GetCustomAttributes(typeof(IgnoreAttribute), false);
                        if (ignoreAttributes != null && ignoreAttributes.Length > 0)
                        {
                            totalIngoreAttributeCount++;
                        }
                    }
                    // The merge width for the title and date rows comes from the same
                    // ignored-property count as in the other reflection exports.
                    var length = oProps.Length - totalIngoreAttributeCount;
                    if (oProps.Any(p => p.Name == "Id"))
                    {
                        length = oProps.Length - 1 - totalIngoreAttributeCount;
                    }

                    //表头
                    sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, length));
                    IRow row1 = sheet.CreateRow(0);
                    row1.Height = 900;
                    ICell headCell = row1.CreateCell(0);
                    headCell.CellStyle = iCellStyle2;
                    headCell.SetCellValue(head);
                    //非必填导出的
                    if (!string.IsNullOrWhiteSpace(date))
                    {
                        sheet.AddMergedRegion(new CellRangeAddress(1, 1, 0, length));
                        IRow row6 = sheet.CreateRow(1);
                        row6.Height = 484;
                        ICell cell1 = row6.CreateCell(0);
                        cell1.CellStyle = iCellStyle;
                        cell1.SetCellValue($"{date}");


                        if (IsStaffCommission)
                        {
                            #region  报表导出员工提成，单独处理表头，加工合并单元格

                            //表头
                            IRow row = sheet.CreateRow(2);
                            row.Height = 484;
                            ICell row5cell1 = row.CreateCell(0);//序号
                            row5cell1.CellStyle = iCellStyle;
                            row5cell1.SetCellValue("序号");

                            //添加标题栏
                            IRow row2 = sheet.CreateRow(3);
                            row2.Height = 400;
                            ICell headCell1 = row2.CreateCell(0);
                            headCell1.CellStyle = iCellStyle3;
                            headCell1.SetCellValue("序号");

                            int columnt_index = 1;//设置下标索引
                            SetStaffCommissionTitle(sheet, oProps, row2, wb, columnt_index, iCellStyle, row);


                            rowIndex = 4;//内容头部就是第五行
                            #endregion
                        }
                        else
                        {
                            //表头
                            IRow row = sheet.CreateRow(2);
                            row.Height = 400;
                            ICell headCell1 = row.CreateCell(0);
                            headCell1.CellStyle = iCellStyle3;
                            headCell1.SetCellValue("序号");

                            int columnt_index = 1;//设置下标索引
                            // The header comes from SetTitle, and the content loop below writes
                            // the same properties in the same order.
                            SetTitle(sheet, oProps, row, wb, columnt_index, iCellStyle3);
                            rowIndex = 3;//内容头部就是第四行
                        }
                    }
                    else
                    {
                        //表头
                        IRow row = sheet.CreateRow(1);
                        row.Height = 400;
                        ICell headCell1 = row.CreateCell(0);
                        headCell1.CellStyle = iCellStyle3;
                        headCell1.SetCellValue("序号");

                        int columnt_index = 1;//设置下标索引
                        SetTitle(sheet, oProps, row, wb, columnt_index, iCellStyle3);
                        rowIndex = 2;
                    }

                }
                //内容部分
                IRow row3 = sheet.CreateRow(rowIndex);
                row3.CreateCell(0).SetCellValue(index);
                row3.GetCell(0).CellStyle = iCellStyle;
                int columnIndex = 1;
                foreach (PropertyInfo p in oProps)
                {
                    //忽略掉主键属性
                    if (!p.Name.Equals("Id"))
                    {
                        if (p.PropertyType == typeof(string) || p.PropertyType == typeof(decimal) || p.PropertyType == typeof(int))
                        {
                            IgnoreAttribute[] ignoreAttributes = (IgnoreAttribute[])p.GetCustomAttributes(typeof(IgnoreAttribute), false);
                            if (ignoreAttributes == null || ignoreAttributes.Length == 0)
                            {
                                ICell cell = row3.CreateCell(columnIndex);
                                cell.CellStyle = iCellStyle;
                                // The cell text and the value summed below come from the same
                                // string, so the total is exactly the sum of the shown values.
                                string value = p.GetValue(r, null) == null ? "" : p.GetValue(r, null).ToString();
                                cell.SetCellValue(value);

                                //导出表格统计
                                if (p.Name.Equals("Number"))
                                {
                                    // Every summed property must be non-null and parseable here,
                                    // or the whole export throws.
                                    isNumber += decimal.Parse(value);
                                }
                                if (p.Name.Equals("TotalMoney"))
                                {
                                    isTotalMoney += decimal.Parse(value);
                                }
                                if (p.Name.Equals("PrefMoney"))
                                {
                                    isPrefMoney += decimal.Parse(value);
                                }
                                if (p.Name.Equals("PaidMoney"))
                                {
                                    isPaidMoney += decimal.Parse(value);
                                }
                                if (p.Name.Equals("RefundableQty"))
                                {
                                    isRefundableQty += decimal.Parse(value);
                                }
                                if (p.Name.Equals("DiscountAmount"))
                                {
                                    isDiscountAmount += decimal.Parse(value);
                                }
                                if (p.Name.Equals("CouponAmount"))
                                {
                                    isCouponAmount += decimal.Parse(value);
                                }






                                columnIndex++;
                            }
                        }
                    }
                }
                index++;
                rowIndex++;
                // The rollover point is the same as in the other reflection exports, with the
                // numbering restarting on the new sheet.
                if (rowIndex == 65500)
                {
                    sheetCount++;
                    sheetName = "sheet" + sheetCount.ToString();
                    sheet = wb.CreateSheet(sheetName);
                    rowIndex = 0;
                    index = 1;
                }
            }

            #region 合计内容部分   
            // The total row uses the current rowIndex, the first unused row after the data.
            IRow rowHj = sheet.CreateRow(rowIndex);
            //内容部分
            int columnIndexHj = 0;
            // A column index is taken only by properties without IgnoreAttribute. Each summed
            // property puts its total in the column it holds in that count.
            foreach (PropertyInfo p in oProps ?? new PropertyInfo[0])
            {
                IgnoreAttribute[] ignoreAttributes = (IgnoreAttribute[])p.GetCustomAttributes(typeof(IgnoreAttribute), false);
                if (ignoreAttributes == null || ignoreAttributes.Length == 0)
                {
                    // In the sales detail export, the 合计 label goes in the BillCode column.
                    if (p.Name.Equals("BillCode"))
                    {
                        ICell cell = rowHj.CreateCell(columnIndexHj);
                        cell.CellStyle = iCellStyle;
                        cell.SetCellValue("合计");
                    }
                    if (p.Name.Equals("Number"))
                    {
                        ICell cell = rowHj.CreateCell(columnIndexHj);
                        cell.CellStyle = iCellStyle;
                        cell.SetCellValue(isNumber.RemoveZero());
                    }
                    if (p.Name.Equals("TotalMoney"))
                    {
                        ICell cell = rowHj.CreateCell(columnIndexHj);
                        cell.CellStyle = iCellStyle;
                        cell.SetCellValue(isTotalMoney.RemoveZero());
                    }
                    if (p.Name.Equals("PrefMoney"))
                    {
                        ICell cell = rowHj.CreateCell(columnIndexHj);
                        cell.CellStyle = iCellStyle;
                        cell.SetCellValue(isPrefMoney.RemoveZero());
                    }
                    if (p.Name.Equals("PaidMoney"))
                    {
                        ICell cell = rowHj.CreateCell(columnIndexHj);
                        cell.CellStyle = iCellStyle;
                        cell.SetCellValue(isPaidMoney.RemoveZero());
                    }
                    if (p.Name.Equals("RefundableQty"))
                    {
                        ICell cell = rowHj.CreateCell(columnIndexHj);
                        cell.CellStyle = iCellStyle;
                        cell.SetCellValue(isRefundableQty.RemoveZero());
                    }
                    if (p.Name.Equals("DiscountAmount"))
                    {
                        ICell cell = rowHj.CreateCell(columnIndexHj);
                        cell.CellStyle = iCellStyle;
                        cell.SetCellValue(isDiscountAmount.RemoveZero());
                    }
                    if (p.Name.Equals("CouponAmount"))
                    {
                        ICell cell = rowHj.CreateCell(columnIndexHj);
                        cell.CellStyle = iCellStyle;
                        cell.SetCellValue(isCouponAmount.RemoveZero());
                    }
                    columnIndexHj++;
                }


            }
            #endregion

            // This applies the same 序号 merge as the other reflection exports.
            if (IsStaffCommission)
            {
                #region  报表导出员工提成，单独处理序号表头
                CellRangeAddress cr = new CellRangeAddress(2, 3, 0, 0);
                sheet.AddMergedRegion(cr);
                #endregion 
            }
            byte[] ba;
            using (MemoryStream ms = new MemoryStream())
            {
                wb.Write(ms);
                ba = ms.GetBuffer();
                wb.Close();
            }
            return ba;
        }

        /// <summary>
        /// Exports a DataTable using header texts supplied by the caller. Sheet column i+1 shows
        /// DataTable column i for each name in columns. A few header texts switch on value
        /// formatting for their column.
        /// </summary>
        public static byte[] ExportDataToExcel(DataTable dt, string head, string date, string sheetName, List<string> columns)
        {
            // Without column names there would be no headers and no cells per row, so the call is
            // refused.
            if (columns == null || columns.Count == 0)
            {
                throw new Exception("参数错误");
            }
            IWorkbook wb = new HSSFWorkbook();
            // The sheetName argument is replaced, so the sheets are always named sheet1, sheet2
            // and so on.
            sheetName = "sheet1";
            ISheet sheet = wb.CreateSheet(sheetName);
            int sheetCount = 1;
            int rowIndex = 0;
            int index = 1;


            ICellStyle iCellStyle = Getcellstyle(wb, "");//内容样式
            ICellStyle iCellStyle2 = Getcellstyle(wb, "head");//抬头样式
            ICellStyle iCellStyle3 = Getcellstyle(wb, "title");//标题样式
            // An empty DataTable writes no header rows at all, and the result is a workbook with
            // one empty sheet.
            for (int drIndex = 0; drIndex < dt.Rows.Count; drIndex++)
            {
                // Title and header rows are written on the first row of each sheet, including each
                // sheet made by rollover.
                if (rowIndex == 0)
                {
                    // The merge runs to index columns.Count, which covers the row-number column
                    // plus one column per name.
                    var length = columns.Count();

                    //表头
                    sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, length));
                    // The title row is 45 points tall and spans columns 0 to columns.Count.
                    IRow row1 = sheet.CreateRow(0);
                    row1.Height = 900;
                    ICell headCell = row1.CreateCell(0);
                    headCell.CellStyle = iCellStyle2;
                    headCell.SetCellValue(head);
                    //非必填导出的
                    if (!string.IsNullOrWhiteSpace(date))
                    {
                        sheet.AddMergedRegion(new CellRangeAddress(1, 1, 0, length));
                        IRow row6 = sheet.CreateRow(1);
                        row6.Height = 484;
                        ICell cell1 = row6.CreateCell(0);
                        cell1.CellStyle = iCellStyle;
                        cell1.SetCellValue($"{date}");
                        //添加标题栏
                        IRow row2 = sheet.CreateRow(2);
                        row2.Height = 400;
                        ICell headCell1 = row2.CreateCell(0);
                        headCell1.CellStyle = iCellStyle3;
                        headCell1.SetCellValue("序号");
                        var columnt_index = 1;//设置下标索引
                        // One header cell is written per name, in list order, from column 1. Each
                        // header column is set to 6328 units, about 24.7 characters.
                        foreach (var y in columns)
                        {
                            ICell headCell2 = row2.CreateCell(columnt_index);
                            headCell2.SetCellValue(y);
                            headCell2.CellStyle = iCellStyle3;
                            sheet.SetColumnWidth(columnt_index, 6328);
                            columnt_index++;
                        }
                        // With a date, data starts on row 3. Without one, the header sits on row 1
                        // and data starts on row 2.
                        rowIndex = 3;//内容头部就是第四行
                    }
                    else
                    {
                        //表头
                        IRow row = sheet.CreateRow(1);
                        row.Height = 400;
                        ICell headCell1 = row.CreateCell(0);
                        headCell1.CellStyle = iCellStyle3;
                        headCell1.SetCellValue("序号");

                        var columnt_index = 1;//设置下标索引
                        foreach (var y in columns)
                        {
                            ICell headCell2 = row.CreateCell(columnt_index);
                            headCell2.SetCellValue(y);
                            headCell2.CellStyle = iCellStyle3;
                            sheet.SetColumnWidth(columnt_index, 6328);
                            columnt_index++;
                        }
                        rowIndex = 2;
                    }
                }

                IRow row3 = sheet.CreateRow(rowIndex);
                // The row number is a numeric cell and restarts at 1 on each sheet.
                row3.CreateCell(0).SetCellValue(index);
                row3.GetCell(0).CellStyle = iCellStyle;
                int columnIndex = 1;

                // dr is indexed by position. The i-th name in columns describes the i-th DataTable
                // column.
                DataRow dr = dt.Rows[drIndex];
                for (int i = 0; i < columns.Count; i++)
                {
                    // Cells are read by position, so the DataTable columns must be in the same
                    // order as the names in columns. Extra DataTable columns are ignored. Fewer
                    // columns throws.
                    string userValue = dr[i].ToString();
                    if (!string.IsNullOrEmpty(userValue))
                    {
                        // Formatting is chosen by the header text, so renaming a header here
                        // switches off its formatting.
                        switch (columns[i])
                        {
                            case "创建时间":
                                // 创建时间 must be an integer numeric string. A non-numeric value
                                // makes Convert.ToInt64 throw.
                                userValue = Convert.ToInt64(userValue).ToString().NumberToDate("yyyy-MM-dd HH:mm:ss");
                                break;
                            case "兑换积分":
                            case "零售价格":
                            case "会员特价":
                            case "参考进价":
                            case "进货价":
                                // Amount columns always get two decimals. Example: 12.5 becomes
                                // 12.50.
                                userValue = Convert.ToDecimal(userValue).ToString("0.00");
                                break;
                            case "礼品类型":
                            case "商品类型":
                                // The cell shows whatever CommonUtil.GetGoodsType returns for the
                                // stored value.
                                userValue = CommonUtil.GetGoodsType(userValue);
                                break;
                        }
                    }
                    else
                    {
                        userValue = "";
                    }

                    ICell cell = row3.CreateCell(columnIndex);
                    cell.CellStyle = iCellStyle;
                    // Every data cell is written as text, whatever formatting was applied.
                    cell.SetCellValue(userValue);
                    columnIndex++;
                }

                index++;
                rowIndex++;
                // The rollover point is the same as in the other .xls exports.
                if (rowIndex == 65500)
                {
                    sheetCount++;
                    sheetName = "sheet" + sheetCount.ToString();
                    sheet = wb.CreateSheet(sheetName);

                    rowIndex = 0;
                    index = 1;
                }
            }
            //表格格式转字节数组
            byte[] ba;
            using (MemoryStream ms = new MemoryStream())
            {
                wb.Write(ms);
                ba = ms.GetBuffer();
                wb.Close();
            }
            return ba;
        }

        /// <summary>
        /// Exports orders with nested detail blocks. Each order takes one row of 18 fixed columns.
        /// Optional blocks for venue, oil, goods and timed-goods details follow it, each with a
        /// label merged over columns 0 and 1, a sub-header row and one row per detail starting at
        /// column 2.
        /// </summary>
        public static byte[] ExportHaveDetailToExcel(List<OrderLogReportDto> model, string head, string date, string sheetName)
        {
            IWorkbook wb = new HSSFWorkbook();
            // The sheetName argument is replaced, so the sheets are always named sheet1, sheet2
            // and so on.
            sheetName = "sheet1";
            ISheet sheet = wb.CreateSheet(sheetName);
            int rowIndex = 0;
            int sheetCount = 1;
            ICellStyle iCellStyle = Getcellstyle(wb, "");//内容样式
            ICellStyle iCellStyle2 = Getcellstyle(wb, "head");//抬头样式
            ICellStyle iCellStyle3 = Getcellstyle(wb, "title");//标题样式
            for (int i = 0; i < model.Count; i++)
            {
                //内存不够出错，,某些时候这里设置 0 也会出现内存不够的错误，可能是服务器内存不够了。
                if (rowIndex > 60000)
                {
                    // The check runs only before an order starts, so an order and all of its
                    // detail rows stay together on one sheet. A sheet can therefore run past row
                    // 60000 by the rows of one order.
                    sheetCount++;
                    rowIndex = 0;
                    sheetName = "sheet" + sheetCount.ToString();
                    sheet = wb.CreateSheet(sheetName);
                }
                if (rowIndex == 0)
                {
                    //表头
                    PropertyInfo[] oProps = model[i].GetType().GetProperties();
                    // The title spans the order properties minus 7. This ties the merge width to
                    // the number of properties on OrderLogReportDto, so adding or removing a
                    // property changes the title width.
                    sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, oProps.Length - 7));
                    // The title and date rows are always written here, even when date is empty.
                    IRow row1 = sheet.CreateRow(0);
                    row1.Height = 900;
                    ICell headCell = row1.CreateCell(0);
                    headCell.CellStyle = iCellStyle2;
                    headCell.SetCellValue(head);

                    sheet.AddMergedRegion(new CellRangeAddress(1, 1, 0, oProps.Length - 7));
                    IRow row6 = sheet.CreateRow(1);
                    row6.Height = 484;
                    ICell cell1 = row6.CreateCell(0);
                    cell1.CellStyle = iCellStyle;
                    cell1.SetCellValue($"{date}");
                    //表头
                    IRow row2 = sheet.CreateRow(2);
                    row2.Height = 400;
                    ICell headCell1 = row2.CreateCell(0);
                    headCell1.CellStyle = iCellStyle3;
                    headCell1.SetCellValue("序号");
                    int columnt_index = 1;//设置下标索引
                    // Headers come from the order type's string, decimal and int properties, other
                    // than Id, GoodsID and ignored ones, in the order GetProperties returns them.
                    // The cells below are written by fixed position, so the headers match them
                    // only if those properties come in the order BillCode, OrderType and so on
                    // through Remark.
                    SetTitle(sheet, oProps, row2, wb, columnt_index, iCellStyle3);
                    rowIndex = 3;//内容头部就是第四行
                }


                //订单信息
                IRow row3 = sheet.CreateRow(rowIndex);
                // The row number is the position in model, so it keeps counting across sheets. The
                // reflection-based exports restart their numbering on each new sheet.
                row3.CreateCell(0).SetCellValue((i + 1));
                row3.CreateCell(1).SetCellValue(model[i].BillCode);
                row3.CreateCell(2).SetCellValue(model[i].OrderType);
                row3.CreateCell(3).SetCellValue(model[i].CardID);
                row3.CreateCell(4).SetCellValue(model[i].CardName);
                row3.CreateCell(5).SetCellValue(model[i].MemShopName);
                row3.CreateCell(6).SetCellValue(model[i].TotalMoney);
                row3.CreateCell(7).SetCellValue(model[i].RebateMoney);
                // These four amounts are written as text through ToString. TotalMoney, RebateMoney
                // and PayMoney go through the SetCellValue overload that matches their type.
                row3.CreateCell(8).SetCellValue(model[i].SingleAmount.ToString());
                row3.CreateCell(9).SetCellValue(model[i].ZeroAmount.ToString());
                row3.CreateCell(10).SetCellValue(model[i].ActivityAmount.ToString());
                row3.CreateCell(11).SetCellValue(model[i].CouponAmount.ToString());
                row3.CreateCell(12).SetCellValue(model[i].PayMoney);
                row3.CreateCell(13).SetCellValue(model[i].Payments);
                row3.CreateCell(14).SetCellValue(model[i].UserName);
                row3.CreateCell(15).SetCellValue(model[i].ShopName);
                row3.CreateCell(16).SetCellValue(model[i].CreateTime);
                row3.CreateCell(17).SetCellValue(model[i].Remark);
                // All 18 cells, columns 0 to 17, were created above, so GetCell never returns null
                // here.
                for (int k = 0; k < 18; k++)
                {
                    row3.GetCell(k).CellStyle = iCellStyle;
                }

                rowIndex++;


                // Blocks are written in a fixed order: venue, oil, goods and timed goods. Each
                // block starts on the row right after the previous one.
                if (model[i].VenueDatail != null && model[i].VenueDatail.Count > 0)
                {
                    IRow row = sheet.CreateRow(rowIndex);
                    // The label merge covers the sub-header row plus one row per detail. Example:
                    // 3 details merge rows rowIndex to rowIndex+3, which is 4 rows, across columns
                    // 0 and 1. The detail cells therefore start at column 2.
                    CellRangeAddress cr1 = new CellRangeAddress(rowIndex, rowIndex + model[i].VenueDatail.Count, 0, 1);
                    sheet.AddMergedRegion(cr1);
                    int columnt_index = 0;
                    ICell cell4 = row.CreateCell(columnt_index);
                    cell4.SetCellValue("场馆详情");
                    columnt_index += 2;
                    cell4.CellStyle = iCellStyle;
                    // The sub-header comes from the type of the first detail. SetTitle skips Id
                    // and GoodsID, so the detail type's properties must be ordered like the cells
                    // written below.
                    PropertyInfo[] oProps = model[i].VenueDatail[0].GetType().GetProperties();
                    SetTitle(sheet, oProps, row, wb, columnt_index, iCellStyle3);
                    // rowIndex moves past the sub-header row so that the first detail goes on the
                    // next row.
                    rowIndex++;


                    foreach (var o in model[i].VenueDatail)
                    {
                        IRow row7 = sheet.CreateRow(rowIndex);
                        row7.CreateCell(2).SetCellValue(o.RegionName);
                        row7.CreateCell(3).SetCellValue(o.VenueName);
                        row7.CreateCell(4).SetCellValue(o.StartTime);
                        row7.CreateCell(5).SetCellValue(o.EndTime);
                        row7.CreateCell(6).SetCellValue(o.TimeLength);
                        row7.CreateCell(7).SetCellValue(o.TotalMoney);
                        // Venue details fill columns 2 to 7.
                        for (int l = 2; l < 8; l++)
                        {
                            row7.GetCell(l).CellStyle = iCellStyle;
                        }

                        rowIndex++;
                    }

                }
                if (model[i].OilDetail != null && model[i].OilDetail.Count > 0)
                {
                    IRow row = sheet.CreateRow(rowIndex);
                    // The oil block uses the same layout as the venue block. Example: 2 oil
                    // details merge the label over rows rowIndex to rowIndex+2.
                    CellRangeAddress cr1 = new CellRangeAddress(rowIndex, rowIndex + model[i].OilDetail.Count, 0, 1);
                    sheet.AddMergedRegion(cr1);
                    int columnt_index = 0;
                    ICell cell4 = row.CreateCell(columnt_index);
                    cell4.SetCellValue("油品详情");
                    columnt_index += 2;
                    cell4.CellStyle = iCellStyle;
                    // The oil sub-header comes from the first oil detail's type, and its cells
                    // below fill columns 2 to 6.
                    PropertyInfo[] oProps = model[i].OilDetail[0].GetType().GetProperties();
                    SetTitle(sheet, oProps, row, wb, columnt_index, iCellStyle3);
                    rowIndex++;


                    foreach (var o in model[i].OilDetail)
                    {
                        IRow row7 = sheet.CreateRow(rowIndex);
                        row7.CreateCell(2).SetCellValue(o.OilGunNum);
                        row7.CreateCell(3).SetCellValue(o.GoodsName);
                        row7.CreateCell(4).SetCellValue(o.DiscountPrice);
                        row7.CreateCell(5).SetCellValue(o.Number);
                        row7.CreateCell(6).SetCellValue(o.TotalMoney);
                        // Oil details fill columns 2 to 6.
                        for (int l = 2; l < 7; l++)
                        {
                            row7.GetCell(l).CellStyle = iCellStyle;
                        }

                        rowIndex++;
                    }


                }
                if (model[i].OrderDetail != null && model[i].OrderDetail.Count > 0)
                {
                    // Goods details are written only when the order has no oil details. An order
                    // with both gets only the oil block.
                    if (model[i].OilDetail == null || model[i].OilDetail.Count == 0)
                    {
                        IRow row = sheet.CreateRow(rowIndex);
                        CellRangeAddress cr1 = new CellRangeAddress(rowIndex, rowIndex + model[i].OrderDetail.Count, 0, 1);
                        sheet.AddMergedRegion(cr1);
                        int columnt_index = 0;
                        ICell cell4 = row.CreateCell(columnt_index);
                        cell4.SetCellValue("订单详情");
                        columnt_index += 2;
                        cell4.CellStyle = iCellStyle;
                        // The goods sub-header comes from the first goods detail's type. Its nine
                        // cells fill columns 2 to 10.
                        PropertyInfo[] oProps = model[i].OrderDetail[0].GetType().GetProperties();
                        SetTitle(sheet, oProps, row, wb, columnt_index, iCellStyle3);
                        rowIndex++;


                        foreach (var o in model[i].OrderDetail)
                        {
                            IRow row7 = sheet.CreateRow(rowIndex);
                            row7.CreateCell(2).SetCellValue(o.GoodsCode);
                            row7.CreateCell(3).SetCellValue(o.GoodsName);
                            row7.CreateCell(4).SetCellValue(o.GoodsType);
                            row7.CreateCell(5).SetCellValue(o.DiscountPrice);
                            row7.CreateCell(6).SetCellValue(o.Number);
                            row7.CreateCell(7).SetCellValue(o.RefundableQty);
                            row7.CreateCell(8).SetCellValue(o.TotalMoney);
                            row7.CreateCell(9).SetCellValue(o.SpecsNo);
                            row7.CreateCell(10).SetCellValue(o.SpecsName);
                            // Goods details fill columns 2 to 10.
                            for (int l = 2; l < 11; l++)
                            {
                                row7.GetCell(l).CellStyle = iCellStyle;
                            }

                            rowIndex++;
                        }

                    }

                }
                if (model[i].TimDetails != null && model[i].TimDetails.Count > 0)
                {
                    IRow row = sheet.CreateRow(rowIndex);
                    // Timed-goods details are written whether or not the order has other detail
                    // blocks.
                    CellRangeAddress cr1 = new CellRangeAddress(rowIndex, rowIndex + model[i].TimDetails.Count, 0, 1);
                    sheet.AddMergedRegion(cr1);
                    int columnt_index = 0;
                    ICell cell4 = row.CreateCell(columnt_index);
                    cell4.SetCellValue("计时商品订单详情");
                    columnt_index += 2;
                    cell4.CellStyle = iCellStyle;
                    PropertyInfo[] oProps = model[i].TimDetails[0].GetType().GetProperties();
                    SetTitle(sheet, oProps, row, wb, columnt_index, iCellStyle3);
                    rowIndex++;
                    foreach (var o in model[i].TimDetails)
                    {
                        IRow row7 = sheet.CreateRow(rowIndex);
                        row7.CreateCell(2).SetCellValue(o.GoodsTypeName);
                        row7.CreateCell(3).SetCellValue(o.GoodsCode);
                        row7.CreateCell(4).SetCellValue(o.GoodsName);
                        row7.CreateCell(5).SetCellValue(o.StartTime);
                        row7.CreateCell(6).SetCellValue(o.EndTime);
                        // DiscountMoney is written as text through ToString. The other timed-goods
                        // fields use the SetCellValue overload for their type.
                        row7.CreateCell(7).SetCellValue(o.DiscountMoney.ToString());
                        row7.CreateCell(8).SetCellValue(o.ChargingDuration);
                        // Timed-goods details fill columns 2 to 8.
                        for (int l = 2; l < 9; l++)
                        {
                            row7.GetCell(l).CellStyle = iCellStyle;
                        }

                        rowIndex++;
                    }

                }
            }
            //表格格式转字节数组
            byte[] ba;
            using (MemoryStream ms = new MemoryStream())
            {
                wb.Write(ms);
                ba = ms.GetBuffer();
                wb.Close();
            }
            return ba;

        }


        public static byte[] ExportAdvanceChargeToExcel<T>(List<T> data, string head, string date, string sheetName)
        {
            // This reflection export uses no module filtering and no totals. The layout matches
            // ExportToExcel: title, optional date, headers, then one numbered row per item.
            IWorkbook wb = new HSSFWorkbook();
            sheetName = "sheet1";
            ISheet sheet = wb.CreateSheet(sheetName);
            // The counters work as in ExportToExcel. rowIndex 0 means the current sheet still
            // needs its title and headers.
            int sheetCount = 1;
            int rowIndex = 0;
            int index = 1;
            PropertyInfo[] oProps = null;


            ICellStyle iCellStyle = Getcellstyle(wb, "");//内容样式
            ICellStyle iCellStyle2 = Getcellstyle(wb, "head");//抬头样式
            ICellStyle iCellStyle3 = Getcellstyle(wb, "title");//标题样式
            foreach (var r in data)
            {
                if (oProps == null)
                {
                    oProps = r.GetType().GetProperties();
                }


                // No properties are removed here, so every string, decimal and int property
                // without IgnoreAttribute, other than Id, is exported.
                if (rowIndex == 0)
                {
                    var totalIngoreAttributeCount = 0;
                    foreach (PropertyInfo pi in oProps)
                    {
                        IgnoreAttribute[] ignoreAttributes = (IgnoreAttribute[])pi.GetCustomAttributes(typeof(IgnoreAttribute), false);
                        if (ignoreAttributes != null && ignoreAttributes.Length > 0)
                        {
                            totalIngoreAttributeCount++;
                        }
                    }
                    // The merge width is computed from Id and ignored properties as in the other
                    // reflection exports.
                    var length = oProps.Length - totalIngoreAttributeCount;
                    if (oProps.Any(p => p.Name == "Id"))
                    {
                        length = oProps.Length - 1 - totalIngoreAttributeCount;
                    }

                    //表头
                    sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, length));
                    IRow row1 = sheet.CreateRow(0);
                    row1.Height = 900;
                    ICell headCell = row1.CreateCell(0);
                    headCell.CellStyle = iCellStyle2;
                    headCell.SetCellValue(head);


                    //非必填导出的
                    if (!string.IsNullOrWhiteSpace(date))
                    {
                        sheet.AddMergedRegion(new CellRangeAddress(1, 1, 0, length));
                        IRow row6 = sheet.CreateRow(1);
                        row6.Height = 484;
                        ICell cell1 = row6.CreateCell(0);
                        cell1.CellStyle = iCellStyle;
                        cell1.SetCellValue($"{date}");
                        //表头
                        IRow row = sheet.CreateRow(2);
                        // On this path the header row is 484 units tall, about 24 points, against
                        // 400 without a date.
                        row.Height = 484;
                        ICell headCell1 = row.CreateCell(0);
                        // The row-number header on this path uses the content style, not the grey
                        // title style.
                        headCell1.CellStyle = iCellStyle;
                        headCell1.SetCellValue("序号");
                        int columnt_index = 1;//设置下标索引
                        // The header cells from SetTitle use the grey title style, even though the
                        // 序号 cell beside them does not.
                        SetTitle(sheet, oProps, row, wb, columnt_index, iCellStyle3);
                        rowIndex = 3;//内容头部就是第四行
                    }
                    else
                    {
                        //表头
                        IRow row = sheet.CreateRow(1);
                        row.Height = 400;
                        ICell headCell1 = row.CreateCell(0);
                        headCell1.CellStyle = iCellStyle3;
                        headCell1.SetCellValue("序号");

                        int columnt_index = 1;//设置下标索引
                        SetTitle(sheet, oProps, row, wb, columnt_index, iCellStyle3);
                        // Without a date, data starts on row 2.
                        rowIndex = 2;
                    }

                }
                //内容部分
                IRow row3 = sheet.CreateRow(rowIndex);
                row3.CreateCell(0).SetCellValue(index);
                row3.GetCell(0).CellStyle = iCellStyle;
                int columnIndex = 1;
                // The same type, Id and IgnoreAttribute tests as SetTitle keep each value under
                // its header.
                foreach (PropertyInfo p in oProps)
                {
                    //忽略掉主键属性
                    if (!p.Name.Equals("Id"))
                    {
                        if (p.PropertyType == typeof(string) || p.PropertyType == typeof(decimal) || p.PropertyType == typeof(int))
                        {
                            IgnoreAttribute[] ignoreAttributes = (IgnoreAttribute[])p.GetCustomAttributes(typeof(IgnoreAttribute), false);
                            if (ignoreAttributes == null || ignoreAttributes.Length == 0)
                            {
                                ICell cell = row3.CreateCell(columnIndex);
                                cell.CellStyle = iCellStyle;
                                string value = p.GetValue(r, null) == null ? "" : p.GetValue(r, null).ToString();
                                cell.SetCellValue(value);
                                columnIndex++;
                            }
                        }
                    }
                }
                index++;
                rowIndex++;
                // The rollover point is the same as in the other reflection exports.
                if (rowIndex == 65500)
                {
                    sheetCount++;
                    sheetName = "sheet" + sheetCount.ToString();
                    sheet = wb.CreateSheet(sheetName);
                    rowIndex = 0;
                    index = 1;
                }
            }

            byte[] ba;
            using (MemoryStream ms = new MemoryStream())
            {
                wb.Write(ms);
                ba = ms.GetBuffer();
                wb.Close();
            }
            return ba;
        }

        public static byte[] ExportDaughterCardDetailToExcel(List<DaughterCardDetailReportOutDto> model, string head, string date, string sheetName)
        {
            // Exports daughter-card orders. Each order row has 18 fixed columns, and it is
            // followed by optional oil and goods detail blocks laid out as in the order export.
            // There are no venue or timed-goods blocks here.
            IWorkbook wb = new HSSFWorkbook();
            sheetName = "sheet1";
            ISheet sheet = wb.CreateSheet(sheetName);
            int rowIndex = 0;
            int sheetCount = 1;
            ICellStyle iCellStyle = Getcellstyle(wb, "");//内容样式
            ICellStyle iCellStyle2 = Getcellstyle(wb, "head");//抬头样式
            ICellStyle iCellStyle3 = Getcellstyle(wb, "title");//标题样式
            for (int i = 0; i < model.Count; i++)
            {
                //内存不够出错，,某些时候这里设置 0 也会出现内存不够的错误，可能是服务器内存不够了。
                if (rowIndex > 60000)
                {
                    sheetCount++;
                    rowIndex = 0;
                    sheetName = "sheet" + sheetCount.ToString();
                    sheet = wb.CreateSheet(sheetName);
                }
                if (rowIndex == 0)
                {
                    //表头
                    PropertyInfo[] oProps = model[i].GetType().GetProperties();
                    // Here the title spans the properties minus 5, which is tied to the property
                    // count of DaughterCardDetailReportOutDto.
                    sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, oProps.Length - 5));
                    IRow row1 = sheet.CreateRow(0);
                    row1.Height = 900;
                    ICell headCell = row1.CreateCell(0);
                    headCell.CellStyle = iCellStyle2;
                    headCell.SetCellValue(head);

                    sheet.AddMergedRegion(new CellRangeAddress(1, 1, 0, oProps.Length - 5));
                    IRow row6 = sheet.CreateRow(1);
                    row6.Height = 484;
                    ICell cell1 = row6.CreateCell(0);
                    cell1.CellStyle = iCellStyle;
                    cell1.SetCellValue($"{date}");
                    //表头
                    IRow row2 = sheet.CreateRow(2);
                    row2.Height = 400;
                    ICell headCell1 = row2.CreateCell(0);
                    headCell1.CellStyle = iCellStyle3;
                    headCell1.SetCellValue("序号");
                    int columnt_index = 1;//设置下标索引
                    // Headers come from the DTO properties by reflection, so their order must
                    // match the fixed cell positions written below.
                    SetTitle(sheet, oProps, row2, wb, columnt_index, iCellStyle3);
                    rowIndex = 3;//内容头部就是第四行
                }


                //订单信息
                IRow row3 = sheet.CreateRow(rowIndex);
                // The row number is the position in model plus one, so numbering keeps counting
                // across sheets.
                row3.CreateCell(0).SetCellValue((i + 1));
                row3.CreateCell(1).SetCellValue(model[i].BillCode);
                row3.CreateCell(2).SetCellValue(model[i].OrderType);
                row3.CreateCell(3).SetCellValue(model[i].DauCardID);
                row3.CreateCell(4).SetCellValue(model[i].DauCardName);
                row3.CreateCell(5).SetCellValue(model[i].CardID);
                row3.CreateCell(6).SetCellValue(model[i].CardName);
                row3.CreateCell(7).SetCellValue(model[i].TotalMoney);
                row3.CreateCell(8).SetCellValue(model[i].RebateMoney);
                row3.CreateCell(9).SetCellValue(model[i].SingleAmount.ToString());
                row3.CreateCell(10).SetCellValue(model[i].ZeroAmount.ToString());
                row3.CreateCell(11).SetCellValue(model[i].ActivityAmount.ToString());
                row3.CreateCell(12).SetCellValue(model[i].CouponAmount.ToString());
                row3.CreateCell(13).SetCellValue(model[i].PayMoney);
                row3.CreateCell(14).SetCellValue(model[i].Payments);
                row3.CreateCell(15).SetCellValue(model[i].UserName);
                row3.CreateCell(16).SetCellValue(model[i].ShopName);
                row3.CreateCell(17).SetCellValue(model[i].CreateTime);
                // All 18 cells, columns 0 to 17, exist at this point, so every GetCell returns a
                // cell.
                for (int k = 0; k < 18; k++)
                {
                    row3.GetCell(k).CellStyle = iCellStyle;
                }

                rowIndex++;

                if (model[i].OilDetail != null && model[i].OilDetail.Count > 0)
                {
                    IRow row = sheet.CreateRow(rowIndex);
                    // The label merge covers the sub-header plus one row per oil detail, across
                    // columns 0 and 1.
                    CellRangeAddress cr1 = new CellRangeAddress(rowIndex, rowIndex + model[i].OilDetail.Count, 0, 1);
                    sheet.AddMergedRegion(cr1);
                    int columnt_index = 0;
                    ICell cell4 = row.CreateCell(columnt_index);
                    cell4.SetCellValue("油品详情");
                    columnt_index += 2;
                    cell4.CellStyle = iCellStyle;
                    PropertyInfo[] oProps = model[i].OilDetail[0].GetType().GetProperties();
                    SetTitle(sheet, oProps, row, wb, columnt_index, iCellStyle3);
                    rowIndex++;


                    foreach (var o in model[i].OilDetail)
                    {
                        IRow row7 = sheet.CreateRow(rowIndex);
                        row7.CreateCell(2).SetCellValue(o.OilGunNum);
                        row7.CreateCell(3).SetCellValue(o.GoodsName);
                        row7.CreateCell(4).SetCellValue(o.DiscountPrice);
                        row7.CreateCell(5).SetCellValue(o.Number);
                        row7.CreateCell(6).SetCellValue(o.TotalMoney);
                        for (int l = 2; l < 7; l++)
                        {
                            row7.GetCell(l).CellStyle = iCellStyle;
                        }

                        rowIndex++;
                    }


                }
                if (model[i].OrderDetail != null && model[i].OrderDetail.Count > 0)
                {
                    // As in the order export, goods details appear only when the order has no oil
                    // details.
                    if (model[i].OilDetail == null || model[i].OilDetail.Count == 0)
                    {
                        // The goods block uses the same layout as in the order export: label in
                        // columns 0 and 1, detail cells in 2 to 10.
                        IRow row = sheet.CreateRow(rowIndex);
                        CellRangeAddress cr1 = new CellRangeAddress(rowIndex, rowIndex + model[i].OrderDetail.Count, 0, 1);
                        sheet.AddMergedRegion(cr1);
                        int columnt_index = 0;
                        ICell cell4 = row.CreateCell(columnt_index);
                        cell4.SetCellValue("订单详情");
                        columnt_index += 2;
                        cell4.CellStyle = iCellStyle;
                        PropertyInfo[] oProps = model[i].OrderDetail[0].GetType().GetProperties();
                        SetTitle(sheet, oProps, row, wb, columnt_index, iCellStyle3);
                        rowIndex++;


                        foreach (var o in model[i].OrderDetail)
                        {
                            IRow row7 = sheet.CreateRow(rowIndex);
                            row7.CreateCell(2).SetCellValue(o.GoodsCode);
                            row7.CreateCell(3).SetCellValue(o.GoodsName);
                            row7.CreateCell(4).SetCellValue(o.GoodsType);
                            row7.CreateCell(5).SetCellValue(o.DiscountPrice);
                            row7.CreateCell(6).SetCellValue(o.Number);
                            row7.CreateCell(7).SetCellValue(o.RefundableQty);
                            row7.CreateCell(8).SetCellValue(o.TotalMoney);
                            row7.CreateCell(9).SetCellValue(o.SpecsNo);
                            row7.CreateCell(10).SetCellValue(o.SpecsName);
                            for (int l = 2; l < 11; l++)
                            {
                                row7.GetCell(l).CellStyle = iCellStyle;
                            }

                            rowIndex++;
                        }

                    }

                }
            }
            //表格格式转字节数组
            byte[] ba;
            using (MemoryStream ms = new MemoryStream())
            {
                wb.Write(ms);
                ba = ms.GetBuffer();
                wb.Close();
            }
            return ba;

        }
        public static byte[] ExportAllotHaveDetailToExcel(List<AllotReportDto> model, string head, string date, string sheetName)
        {
            // Exports stock transfers. Each transfer has one row of 7 fixed columns, and an
            // optional detail block follows it, laid out like the order detail blocks.
            IWorkbook wb = new HSSFWorkbook();
            // This is the only report export that keeps a caller-supplied sheet name.
            sheetName = string.IsNullOrEmpty(sheetName) ? "sheet1" : sheetName;
            ISheet sheet = wb.CreateSheet(sheetName);
            int rowIndex = 0;
            int sheetCount = 1;
            ICellStyle iCellStyle = Getcellstyle(wb, "");//内容样式
            ICellStyle iCellStyle2 = Getcellstyle(wb, "head");//抬头样式
            ICellStyle iCellStyle3 = Getcellstyle(wb, "title");//标题样式
            for (int i = 0; i < model.Count; i++)
            {
                // The rollover check runs only between transfers, so a transfer and its details
                // stay on one sheet.
                if (rowIndex > 60000)
                {
                    sheetCount++;
                    rowIndex = 0;
                    // Rollover sheets take the given name with a number appended. Example: the
                    // default sheet1 is followed by sheet12, sheet13 and so on.
                    sheet = wb.CreateSheet(sheetName + sheetCount.ToString());
                }
                if (rowIndex == 0)
                {
                    //表头
                    PropertyInfo[] oProps = model[i].GetType().GetProperties();
                    // With a detail list on the first order, the title is widened to the full
                    // property count. Without one, it is the count minus 2. Only the first order
                    // on the sheet decides this width.
                    var length = oProps.Length - 2;
                    if (model[i].DetailList != null && model[i].DetailList.Any())
                    {
                        length = oProps.Length;
                    }
                    // The title and date merges use the length chosen from the first transfer on
                    // the sheet.
                    sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, length));
                    IRow row1 = sheet.CreateRow(0);
                    row1.Height = 900;
                    ICell headCell = row1.CreateCell(0);
                    headCell.CellStyle = iCellStyle2;
                    headCell.SetCellValue(head);

                    sheet.AddMergedRegion(new CellRangeAddress(1, 1, 0, length));
                    IRow row6 = sheet.CreateRow(1);
                    row6.Height = 484;
                    ICell cell1 = row6.CreateCell(0);
                    cell1.CellStyle = iCellStyle;
                    cell1.SetCellValue($"{date}");
                    //表头
                    IRow row2 = sheet.CreateRow(2);
                    row2.Height = 400;
                    ICell headCell1 = row2.CreateCell(0);
                    headCell1.CellStyle = iCellStyle3;
                    headCell1.SetCellValue("序号");
                    int columnt_index = 1;//设置下标索引
                    // Headers come from the transfer type's properties by reflection, so they line
                    // up with the fixed cells below only when those properties come in the same
                    // order.
                    SetTitle(sheet, oProps, row2, wb, columnt_index, iCellStyle3);
                    rowIndex = 3;//内容头部就是第四行
                }
                //订单信息
                IRow row3 = sheet.CreateRow(rowIndex);
                // Numbering uses the position in model, so it keeps counting across sheets.
                row3.CreateCell(0).SetCellValue((i + 1));
                row3.CreateCell(1).SetCellValue(model[i].BillCode);
                row3.CreateCell(2).SetCellValue(model[i].InShop);
                row3.CreateCell(3).SetCellValue(model[i].OutShop);
                row3.CreateCell(4).SetCellValue(model[i].Number.RemoveZero());
                row3.CreateCell(5).SetCellValue(model[i].Remark);
                row3.CreateCell(6).SetCellValue(model[i].CreateTime);
                // Columns 0 to 6 were created above, so every GetCell here returns a cell.
                for (int k = 0; k < 7; k++)
                {
                    row3.GetCell(k).CellStyle = iCellStyle;
                }

                rowIndex++;

                if (model[i].DetailList != null && model[i].DetailList.Count > 0)
                {
                    IRow row = sheet.CreateRow(rowIndex);
                    // The label merge covers the sub-header row plus one row per detail. Example:
                    // 2 details merge rows rowIndex to rowIndex+2.
                    CellRangeAddress cr1 = new CellRangeAddress(rowIndex, rowIndex + model[i].DetailList.Count, 0, 1);
                    sheet.AddMergedRegion(cr1);
                    int columnt_index = 0;
                    ICell cell4 = row.CreateCell(columnt_index);
                    cell4.SetCellValue("调拨详情");
                    columnt_index += 2;
                    cell4.CellStyle = iCellStyle;
                    PropertyInfo[] oProps = model[i].DetailList[0].GetType().GetProperties();
                    SetTitle(sheet, oProps, row, wb, columnt_index, iCellStyle3);
                    rowIndex++;
                    foreach (var o in model[i].DetailList)
                    {
                        IRow row7 = sheet.CreateRow(rowIndex);
                        row7.CreateCell(2).SetCellValue(o.GoodsCode);
                        row7.CreateCell(3).SetCellValue(o.SpecsNo);
                        row7.CreateCell(4).SetCellValue(o.GoodsName);
                        row7.CreateCell(5).SetCellValue(o.SpecsType);
                        row7.CreateCell(6).SetCellValue(o.SpecsName);
                        row7.CreateCell(7).SetCellValue(o.Number.RemoveZero());
                        row7.CreateCell(8).SetCellValue(o.GoodsPrice);
                        // Transfer details fill columns 2 to 8, which were all created above.
                        for (int l = 2; l < 9; l++)
                        {
                            row7.GetCell(l).CellStyle = iCellStyle;
                        }

                        rowIndex++;
                    }

                }
            }
            //表格格式转字节数组
            byte[] ba;
            using (MemoryStream ms = new MemoryStream())
            {
                wb.Write(ms);
                ba = ms.GetBuffer();
                wb.Close();
            }
            return ba;

        }
        #endregion

        #region 私有辅助

        /// <summary>
        /// Writes one header cell per exported property, starting at columnt_index and moving
        /// right. It uses the same type and IgnoreAttribute tests as the content loops and sets
        /// each header column to the same width. columnt_index is a value parameter, so the
        /// caller's counter is left as it was.
        /// </summary>
        private static void SetTitle(ISheet sh, PropertyInfo[] oProps, IRow row1, IWorkbook wb, int columnt_index, ICellStyle cellStyle)
        {
            foreach (PropertyInfo p in oProps)
            {
                // Id and GoodsID never get a header column.
                if (p.Name != "Id" && p.Name != "GoodsID")
                {
                    if (p.PropertyType == typeof(string) || p.PropertyType == typeof(decimal) || p.PropertyType == typeof(int))
                    {
                        IgnoreAttribute[] ignoreAttributes = (IgnoreAttribute[])p.GetCustomAttributes(typeof(IgnoreAttribute), false);
                        if (ignoreAttributes == null || ignoreAttributes.Length == 0)
                        {
                            // The header text comes only from DescriptionAttribute. The property
                            // name is never used as a fallback.
                            DescriptionAttribute[] attributesdescr = (DescriptionAttribute[])p.GetCustomAttributes(typeof(DescriptionAttribute), false);
                            // Every exported property must carry a DescriptionAttribute. Otherwise
                            // the [0] index throws IndexOutOfRangeException.
                            string name = attributesdescr[0].Description;
                            ICell nameCell = row1.CreateCell(columnt_index);
                            // An empty description gives an empty header cell but still takes a
                            // column. The data under it therefore keeps its position.
                            if (!string.IsNullOrEmpty(name))
                            {
                                nameCell.SetCellValue(name);
                            }
                            else
                            {
                                nameCell.SetCellValue("");
                            }
                            nameCell.CellStyle = cellStyle;
                            // 6328 units is about 24.7 characters.
                            sh.SetColumnWidth(columnt_index, 6328);
                            columnt_index++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 设置样式
        /// </summary>
        /// <param name="wb"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private static ICellStyle Getcellstyle(IWorkbook wb, string type)
        {
            // Each call creates a new style and a new font. An .xls workbook allows only a limited
            // number of styles, so callers create these once per workbook.
            ICellStyle iCellStyle = wb.CreateCellStyle();
            // Every style made here uses 微软雅黑, centred both ways with wrapped text. The type
            // string decides what is added on top of that.
            IFont font = wb.CreateFont();
            font.FontName = "微软雅黑";
            font.FontHeightInPoints = 12;
            iCellStyle.Alignment = HorizontalAlignment.Center;   //水平居中
            iCellStyle.VerticalAlignment = VerticalAlignment.Center;//垂直居中
            iCellStyle.WrapText = true;
            iCellStyle.Indention = 0;//文本起始缩进
            // type picks one of three styles: "head" for the large bold title, "title" for the
            // grey header cells, and anything else, such as the empty string callers pass, for
            // content cells.
            switch (type)
            {
                case "head"://标头水平居中   字体加大    
                    font.IsBold = true;
                    // This overrides the 12-point size set above. The head style gets a 20-point
                    // bold font.
                    font.FontHeightInPoints = 20;
                    iCellStyle.SetFont(font);
                    iCellStyle.Alignment = HorizontalAlignment.Center;
                    break;
                case "title"://标题背景填充
                    // The title style sets no font, so it uses the workbook default.
                    iCellStyle.FillForegroundColor = IndexedColors.Grey25Percent.Index; //设置单元格背景色
                    iCellStyle.FillPattern = FillPattern.SolidForeground;//设置单元格的样式为铺充
                    break;
                default:
                    // Content cells get the 12-point 微软雅黑 font.
                    iCellStyle.SetFont(font);
                    break;
            }
            return iCellStyle;
        }

        /// <summary>
        /// 红字样式
        /// </summary>
        /// <param name="wb"></param>
        /// <returns></returns>
        private static ICellStyle RedTextStyle(IWorkbook wb)
        {
            // The required-field header style is a 12-point bold red 微软雅黑 font in a centred cell.
            ICellStyle cellStyle = wb.CreateCellStyle();
            cellStyle.Alignment = HorizontalAlignment.Left;
            // This second assignment is the one that takes effect, so required-field headers are
            // centred.
            cellStyle.Alignment = HorizontalAlignment.Center;
            IFont tFont = wb.CreateFont();
            tFont.FontName = "微软雅黑";
            tFont.IsBold = true;
            tFont.FontHeightInPoints = 12;
            tFont.Color = (short)FontColor.Red;
            cellStyle.SetFont(tFont);
            return cellStyle;
        }

        /// <summary>
        /// 正常字样式
        /// </summary>
        /// <param name="wb"></param>
        /// <returns></returns>
        private static ICellStyle NormalTextStyle(IWorkbook wb)
        {
            // This matches the required-field style except for the font colour, which is black.
            // Optional headers therefore differ from required ones only by colour and the leading
            // *.
            ICellStyle cellStyle = wb.CreateCellStyle();
            cellStyle.Alignment = HorizontalAlignment.Center;
            IFont tFont = wb.CreateFont();
            tFont.FontName = "微软雅黑";
            tFont.IsBold = true;
            tFont.FontHeightInPoints = 12;
            tFont.Color = IndexedColors.Black.Index;
            cellStyle.SetFont(tFont);
            return cellStyle;
        }

        /// <summary>
        /// 导入模板标题栏样式
        /// </summary>
        /// <param name="wb"></param>
        /// <returns></returns>
        private static ICellStyle TitleStyle(IWorkbook wb)
        {
            // The section heading style on the instruction sheets is a 14-point bold red font on a
            // yellow fill, centred horizontally.
            ICellStyle cstyle = wb.CreateCellStyle();
            cstyle.Alignment = HorizontalAlignment.Center;
            IFont cfont = wb.CreateFont();
            cfont.IsBold = true;
            cfont.FontHeightInPoints = 14;
            cfont.Color = (short)FontColor.Red;
            cstyle.SetFont(cfont);
            cstyle.FillForegroundColor = IndexedColors.Yellow.Index;
            // The Squares pattern draws in both the foreground and background colours, which are
            // both set to yellow here.
            cstyle.FillPattern = FillPattern.Squares;
            cstyle.FillBackgroundColor = IndexedColors.Yellow.Index;
            return cstyle;
        }

        //----------------新的导出开始(已经使用，用来导出会员信息表头和内容）

        /// <summary>
        /// 增加传入会员的数据模型，直接直接抛出内存
        /// </summary>
        /// <param name="data"></param>
        /// <param name="head"></param>
        /// <param name="sheetName"></param>
        /// <returns></returns>
        public static byte[] ExportToExcelByMemList(List<ExelMemberCardDto> data, string head, string sheetName, string softModuleJson = "", SysArgumentsDto sysArgument = null)
        {
            // This export uses .xlsx, so it has no 65536-row limit and no sheet rollover.
            IWorkbook wb = new XSSFWorkbook();
            // A null or empty sheetName falls back to sheet1. No rollover sheets are ever created
            // here.
            sheetName = string.IsNullOrEmpty(sheetName) ? "sheet1" : sheetName;
            ISheet sheet = wb.CreateSheet(sheetName);

            #region 样式设置
            // The head style is created inside the header block, so these two are the only styles
            // made up front.
            ICellStyle iCellStyle = Getcellstyle(wb, "");
            ICellStyle iCellStyle3 = Getcellstyle(wb, "title");
            #endregion
            // rowIndex starts at 0 so that the first member writes the title block. It never
            // returns to 0, so the title block is written only once.
            int rowIndex = 0;
            int index = 1;
            PropertyInfo[] oProps = null;
            try
            {
                foreach (var r in data)
                {
                    // oProps is built once, from the first member's runtime type, and reused for
                    // every member.
                    if (oProps == null)
                    {


                        // MemCustomField is never a fixed column here. Its entries become extra
                        // columns after the fixed properties.
                        if (!string.IsNullOrWhiteSpace(softModuleJson) && !softModuleJson.Contains("oils.oilsaccount"))
                        {
                            // 如果没有操作权限就导出都不显示
                            oProps = r.GetType().GetProperties().Where(p => p.Name != "MemCustomField" && p.Name != "PetrolMoney" && p.Name != "DieselOilMoney" && p.Name != "NaturalGasMoney").ToArray();
                        }
                        else
                        {
                            // MemCustomField is removed from the property list in every case. The
                            // oil wallet properties are removed only when the oils.oilsaccount key
                            // is missing.
                            oProps = r.GetType().GetProperties().Where(p => p.Name != "MemCustomField").ToArray();
                        }
                        // Only the value 1 hides the column. Any other value or a null argument
                        // keeps it.
                        if (sysArgument != null && sysArgument.IsHideTotalPoint == 1)
                        {
                            // These two hides depend only on sysArgument. softModuleJson plays no
                            // part in them.
                            oProps = oProps.Where(p => p.Name != "TotalPoint").ToArray();
                        }
                        if (sysArgument != null && sysArgument.IsHideTotalBuy == 1)
                        {
                            oProps = oProps.Where(p => p.Name != "TotalBuy").ToArray();
                        }
                    }
                    // With an empty list, nothing is written and the workbook holds one empty
                    // sheet.
                    if (rowIndex == 0)
                    {
                        var totalIngoreAttributeCount = 0;
                        foreach (PropertyInfo pi in oProps)
                        {
                            IgnoreAttribute[] ignoreAttributes = (IgnoreAttribute[])pi.GetCustomAttributes(typeof(IgnoreAttribute), false);
                            if (ignoreAttributes != null && ignoreAttributes.Length > 0)
                            {
                                totalIngoreAttributeCount++;
                            }
                        }
                        //自动加1列 导出时间（实际导出时间）
                        string titleTime = "导出时间:";
                        // The date row shows the moment of export in server local time. No date is
                        // taken from the caller.
                        DateTime currTime = DateTime.Now;
                        // This is the last column index of the merged title. MemCustomField is
                        // already filtered out of oProps, and each custom field adds one column.
                        // Example: 10 properties, 3 custom fields and 1 ignored property give 10 +
                        // 3 - 2 - 1 = 10, so the title spans columns 0 to 10.
                        var length = oProps.Length + r.MemCustomField.Count - 2 - totalIngoreAttributeCount;

                        //表头
                        sheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, length));
                        IRow row1 = sheet.CreateRow(0);
                        row1.Height = 900;
                        ICell headCell = row1.CreateCell(0);
                        // The head style is created here, so it is made only once per workbook.
                        headCell.CellStyle = Getcellstyle(wb, "head"); ;
                        headCell.SetCellValue(head);
                        // 第二行这里就是导出的时间了
                        string date = $"{titleTime}{currTime.ToString("yyyy年MM月dd日")}";
                        sheet.AddMergedRegion(new CellRangeAddress(1, 1, 0, length));
                        IRow row6 = sheet.CreateRow(1);
                        row6.Height = 484;
                        ICell cell1 = row6.CreateCell(0);
                        cell1.CellStyle = iCellStyle;
                        cell1.SetCellValue($"{date}");
                        //表头
                        IRow row2 = sheet.CreateRow(2);
                        row2.Height = 400;
                        ICell headCell1 = row2.CreateCell(0);
                        headCell1.CellStyle = iCellStyle3;
                        headCell1.SetCellValue("序号");
                        //表头的设置
                        var columnt_index = 1;//设置下标索引
                        // The fixed headers are written first, in property order. The custom field
                        // headers follow after the last fixed column.
                        foreach (PropertyInfo p in oProps)
                        {
                            if (p.Name != "Id" && p.Name != "GoodsID" && p.Name != "MemCustomField")
                            {
                                if (p.PropertyType == typeof(string) || p.PropertyType == typeof(decimal) || p.PropertyType == typeof(int))
                                {
                                    IgnoreAttribute[] ignoreAttributes = (IgnoreAttribute[])p.GetCustomAttributes(typeof(IgnoreAttribute), false);
                                    if (ignoreAttributes == null || ignoreAttributes.Length == 0)
                                    {
                                        DescriptionAttribute[] attributesdescr = (DescriptionAttribute[])p.GetCustomAttributes(typeof(DescriptionAttribute), false);
                                        // Every exported string, decimal or int property, and the
                                        // long CreateTime and LastConsumeTime properties, must
                                        // carry a DescriptionAttribute, or the [0] index throws.
                                        string name = attributesdescr[0].Description;
                                        ICell nameCell = row2.CreateCell(columnt_index);
                                        if (!string.IsNullOrEmpty(name))
                                        {
                                            nameCell.SetCellValue(name);
                                        }
                                        else
                                        {
                                            nameCell.SetCellValue("");
                                        }
                                        nameCell.CellStyle = iCellStyle3;
                                        sheet.SetColumnWidth(columnt_index, 6328);
                                        columnt_index++;
                                    }
                                }
                            }
                            //时间
                            if (p.Name == "CreateTime" && p.PropertyType == typeof(long))
                            {
                                DescriptionAttribute[] attributesdescr = (DescriptionAttribute[])p.GetCustomAttributes(typeof(DescriptionAttribute), false);
                                string name = attributesdescr[0].Description;
                                ICell nameCell = row2.CreateCell(columnt_index);
                                if (!string.IsNullOrEmpty(name))
                                {
                                    nameCell.SetCellValue(name);
                                }
                                else
                                {
                                    nameCell.SetCellValue("");
                                }
                                nameCell.CellStyle = iCellStyle3;
                                sheet.SetColumnWidth(columnt_index, 6328);
                                columnt_index++;
                            }

                            if (p.Name == "LastConsumeTime" && p.PropertyType == typeof(long))
                            {
                                DescriptionAttribute[] attributesdescr = (DescriptionAttribute[])p.GetCustomAttributes(typeof(DescriptionAttribute), false);
                                string name = attributesdescr[0].Description;
                                ICell nameCell = row2.CreateCell(columnt_index);
                                if (!string.IsNullOrEmpty(name))
                                {
                                    nameCell.SetCellValue(name);
                                }
                                else
                                {
                                    nameCell.SetCellValue("");
                                }
                                nameCell.CellStyle = iCellStyle3;
                                sheet.SetColumnWidth(columnt_index, 6328);
                                columnt_index++;
                            }

                        }
                        // Custom field headers come from the first member only. Later members must
                        // list the same fields in the same order, or their values land under the
                        // wrong headers.
                        foreach (MemCustomFieldExecl mf in r.MemCustomField)
                        {
                            // Custom field headers use FieldName as given, with no
                            // DescriptionAttribute involved.
                            ICell nameCell = row2.CreateCell(columnt_index);
                            nameCell.SetCellValue(mf.FieldName);
                            nameCell.CellStyle = iCellStyle3;
                            sheet.SetColumnWidth(columnt_index, 6328);
                            columnt_index++;
                        }
                        // The title, date and header take rows 0 to 2, so members start on row 3.
                        rowIndex = 3;//内容头部就是第四行
                    }
                    //内容部分
                    IRow row3 = sheet.CreateRow(rowIndex);
                    // The member number is a numeric cell and counts from 1 through the whole
                    // list.
                    row3.CreateCell(0).SetCellValue(index);
                    row3.GetCell(0).CellStyle = iCellStyle;
                    int columnIndex = 1;
                    foreach (PropertyInfo p in oProps)
                    {
                        // On content rows the IgnoreAttribute test comes first and applies to the
                        // long time properties as well.
                        IgnoreAttribute[] ignoreAttributes = (IgnoreAttribute[])p.GetCustomAttributes(typeof(IgnoreAttribute), false);
                        if (ignoreAttributes == null || ignoreAttributes.Length == 0)
                        {
                            //忽略掉主键属性
                            if (!p.Name.Equals("Id"))
                            {
                                //这里类型是string
                                if (p.PropertyType == typeof(string) || p.PropertyType == typeof(decimal) || p.PropertyType == typeof(int))
                                {
                                    ICell cell = row3.CreateCell(columnIndex);
                                    cell.CellStyle = iCellStyle;
                                    string value = p.GetValue(r, null) == null ? "" : p.GetValue(r, null).ToString();
                                    cell.SetCellValue(value);
                                    columnIndex++;
                                }
                            }
                            //创建时间
                            if (p.Name.Equals("CreateTime") && p.PropertyType == typeof(long))
                            {
                                ICell cell = row3.CreateCell(columnIndex);
                                cell.CellStyle = iCellStyle;
                                // The stored value is a run of digits laid out
                                // year-month-day-hour-minute-second. Each Insert counts positions
                                // in the string the previous Insert already lengthened, which is
                                // why the offsets are 4, 7, 10, 13 and 16 rather than 4, 6, 8, 10
                                // and 12. A 14-digit value comes out as 19 characters in the shape
                                // dddd-dd-dd dd:dd:dd. A stored 0 becomes an empty cell. Any other
                                // value needs at least 12 digits, because the last Insert needs a
                                // length of 16 after the four earlier inserts. A shorter value
                                // makes Insert throw.
                                string value = p.GetValue(r, null).ToString() == "0" ? "" : p.GetValue(r, null).ToString().Insert(4, "-").Insert(7, "-").Insert(10, " ").Insert(13, ":").Insert(16, ":");
                                cell.SetCellValue(value);
                                columnIndex++;
                            }

                            if (p.Name.Equals("LastConsumeTime") && p.PropertyType == typeof(long))
                            {
                                ICell cell = row3.CreateCell(columnIndex);
                                cell.CellStyle = iCellStyle;
                                // This uses the same digit-to-text layout as CreateTime. 0 gives
                                // an empty cell, and any other value needs at least 12 digits, or
                                // Insert throws.
                                string value = p.GetValue(r, null).ToString() == "0" ? "" : p.GetValue(r, null).ToString().Insert(4, "-").Insert(7, "-").Insert(10, " ").Insert(13, ":").Insert(16, ":");
                                cell.SetCellValue(value);
                                columnIndex++;
                            }

                        }
                    }
                    // Values are written in list order under the headers taken from the first
                    // member.
                    foreach (MemCustomFieldExecl mf in r.MemCustomField)
                    {
                        ICell cell = row3.CreateCell(columnIndex);
                        cell.CellStyle = iCellStyle;
                        // A null FieldValue gives an empty cell. Any other value is written
                        // through ToString as text.
                        string value = mf.FieldValue == null ? "" : mf.FieldValue.ToString();
                        cell.SetCellValue(value);
                        columnIndex++;
                    }
                    // Both counters advance once per member. There is no row cap because the
                    // workbook is .xlsx.
                    index++;
                    rowIndex++;
                }
            }
            catch
            {
                // The exception is rethrown unchanged.
                throw;
            }

            byte[] ba;
            using (MemoryStream ms = new MemoryStream())
            {
                wb.Write(ms);
                // ToArray copies exactly the bytes that were written into the stream.
                ba = ms.ToArray();
                wb.Close();
            }
            return ba;
        }

        #endregion

        #region 批量操作的文件导出
        /// <summary>
        /// 批量操作的文件导出
        /// </summary>
        /// <param name="head"></param>
        /// <param name="title"></param>
        /// <returns></returns>
        public static byte[] BatchTemplateToExcel(Dictionary<string, int> head, string title, Dictionary<string, string> rule, string remark, List<IDNameModelDto> list, int type)
        {
            // Builds a batch-operation import template with the same two-sheet layout as the other
            // templates. The type argument only changes the heading and labels of the list section
            // on the instruction sheet.
            IWorkbook wb = new HSSFWorkbook();
            string sheetName = "批量操作";
            // The template sheet is always named 批量操作. There is no sheetName parameter.
            ISheet tSheet = wb.CreateSheet(sheetName);
            ISheet sheet = wb.CreateSheet("导入说明");
            var titleRow = sheet.CreateRow(0);
            var titleRow1 = titleRow.CreateCell(0);
            // Type 1 lists suppliers, type 2 stores, and types 3 to 5 operation types. Any other
            // type leaves the list heading empty.
            if (type == 1)
                titleRow1.SetCellValue("供应商");
            else if (type == 2)
                titleRow1.SetCellValue("门店列表");
            else if (type == 3 || type == 4 || type == 5)
                titleRow1.SetCellValue("操作类型");
            else
                titleRow1.SetCellValue("");
            // The rule section heading at column 5 is the same for every type.
            var titleRow2 = titleRow.CreateCell(5);
            titleRow2.SetCellValue("字段录入说明");
            titleRow1.CellStyle = TitleStyle(wb);//表头水平居中
            titleRow2.CellStyle = TitleStyle(wb);

            CellRangeAddress titleRangeAddress = new CellRangeAddress(0, 0, 0, 1);
            CellRangeAddress contentRangeAddress = new CellRangeAddress(0, 0, 5, 6);

            sheet.AddMergedRegion(titleRangeAddress);
            sheet.AddMergedRegion(contentRangeAddress);

            var rowHeader = sheet.CreateRow(1);
            // Types 1 to 5 all take this branch, so the else-if for type 2 is never reached. Other
            // types leave row 1 columns 0 and 1 empty.
            if (type == 1 || type == 2 || type == 3 || type == 4 || type == 5)
            {
                rowHeader.CreateCell(0).SetCellValue("名称");
                rowHeader.CreateCell(1).SetCellValue("编号");
            }
            else if (type == 2)
            {
                rowHeader.CreateCell(0).SetCellValue("");
                rowHeader.CreateCell(1).SetCellValue("");
            }

            // The rule column labels are written for every type.
            rowHeader.CreateCell(5).SetCellValue("名称");
            rowHeader.CreateCell(6).SetCellValue("录入规则");
            sheet.SetColumnWidth(0, 256 * 30);
            sheet.SetColumnWidth(1, 256 * 30);
            sheet.SetColumnWidth(5, 256 * 30);
            // The rule text column here is 90 characters wide, wider than in the other templates.
            sheet.SetColumnWidth(6, 256 * 90);

            int rowIndex = 2;//忽略表头
            var cellStyle1 = wb.CreateCellStyle();
            var format = wb.CreateDataFormat();
            cellStyle1.DataFormat = format.GetFormat("text");
            // A null or empty list leaves only the rule entries on the instruction sheet.
            if (list != null && list.Any())
            {
                foreach (var c in list)
                {
                    // Each list entry takes one row from row 2, with its id in the shared text
                    // style.
                    var row = sheet.CreateRow(rowIndex);
                    row.CreateCell(0).SetCellValue(c.name);
                    row.CreateCell(1).SetCellValue(c.id);
                    row.GetCell(1).CellStyle = cellStyle1;
                    rowIndex++;
                }
            }

            //添加规则
            int ssIndex = 2;
            // Rules start on row 2 like the list. GetRow reuses a row the list already made, so
            // each rule shares a row with a list entry instead of replacing it.
            foreach (var dic in rule)
            {
                var row = sheet.GetRow(ssIndex);
                if (row == null)
                {
                    row = sheet.CreateRow(ssIndex);
                }
                row.CreateCell(5).SetCellValue(dic.Key);
                row.CreateCell(6).SetCellValue(dic.Value);
                ssIndex++;
            }
            // The template sheet has the same three rows as the other templates: title, remark and
            // starred headers.
            IRow row1 = tSheet.CreateRow(0);
            row1.HeightInPoints = 25;
            row1.CreateCell(0).SetCellValue(title);
            //表头样式
            ICellStyle headStyle = wb.CreateCellStyle();
            headStyle.Alignment = HorizontalAlignment.Center;
            IFont font = wb.CreateFont();
            font.FontHeightInPoints = 20;
            font.IsBold = true;
            headStyle.SetFont(font);
            row1.GetCell(0).CellStyle = headStyle;

            // As in the other templates, head needs at least one entry for this merge to span a
            // valid range.
            tSheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, head.Count - 1));

            //文本样式
            ICellStyle remarkStyle = wb.CreateCellStyle();
            remarkStyle.Alignment = HorizontalAlignment.Left;
            IFont remarkFont = wb.CreateFont();
            remarkFont.IsBold = true;
            remarkFont.Color = (short)FontColor.Red;
            remarkFont.FontHeightInPoints = 11;
            remarkStyle.SetFont(remarkFont);
            var remarkRow = tSheet.CreateRow(1);
            var remarkCell = remarkRow.CreateCell(0);
            remarkCell.CellStyle = remarkStyle;
            remarkCell.SetCellValue(remark);
            tSheet.AddMergedRegion(new CellRangeAddress(1, 1, 0, head.Count - 1));

            IRow headRow = tSheet.CreateRow(2);
            headRow.Height = 400;
            int columnIndex = 0;
            //必填项字体
            IFont redFont = wb.CreateFont();
            redFont.IsBold = true;
            redFont.Color = (short)FontColor.Red;
            var cellStyle = wb.CreateCellStyle();
            cellStyle.SetFont(redFont);
            foreach (var h in head)
            {
                var cell = headRow.CreateCell(columnIndex);
                if (h.Value == 1)
                {
                    cell.SetCellValue($"*{h.Key}");
                    cell.CellStyle = RedTextStyle(wb);
                }
                else
                {
                    cell.SetCellValue(h.Key);
                    cell.CellStyle = NormalTextStyle(wb);
                }
                // Batch template columns are 30 characters wide, against 14 in the other
                // templates.
                tSheet.SetColumnWidth(columnIndex, 256 * 30);
                columnIndex++;
            }
            byte[] ba;
            using (MemoryStream ms = new MemoryStream())
            {
                wb.Write(ms);
                ba = ms.GetBuffer();
                wb.Close();
            }
            return ba;
        }
        #endregion

        /// <summary>
        /// 设置标题
        /// </summary>
        /// <param name="sh"></param>
        /// <param name="oProps"></param>
        /// <param name="row1"></param>
        /// <param name="wb"></param>
        /// <param name="columnt_index"></param>
        /// <param name="cellStyle"></param>
        private static void SetStaffCommissionTitle(ISheet sh, PropertyInfo[] oProps, IRow row1, IWorkbook wb, int columnt_index, ICellStyle cellStyle, IRow row2)
        {
            // Writes both header rows for staff commission. Every column's own name goes into
            // row1, which the callers pass as sheet row 3. row2, sheet row 2, gets the merged
            // single headings of columns 1 to 3 and the group names at columns 4, 7 and 10.
            // Example: column 5 shows its name in row 3, and its row 2 cell lies inside the merge
            // started at column 4.
            foreach (PropertyInfo p in oProps)
            {
                if (p.Name != "Id" && p.Name != "GoodsID")
                {
                    if (p.PropertyType == typeof(string) || p.PropertyType == typeof(decimal) || p.PropertyType == typeof(int))
                    {
                        IgnoreAttribute[] ignoreAttributes = (IgnoreAttribute[])p.GetCustomAttributes(typeof(IgnoreAttribute), false);
                        if (ignoreAttributes == null || ignoreAttributes.Length == 0)
                        {
                            // Properties are filtered exactly as in SetTitle, so the column
                            // positions here match the content cells.
                            DescriptionAttribute[] attributesdescr = (DescriptionAttribute[])p.GetCustomAttributes(typeof(DescriptionAttribute), false);
                            // A DescriptionAttribute is required on every exported property here
                            // too.
                            string name = attributesdescr[0].Description;
                            ICell nameCellTop = row1.CreateCell(columnt_index);
                            ICell nameCellBottom = row2.CreateCell(columnt_index);
                            IFont tFont = wb.CreateFont();
                            tFont.FontName = "微软雅黑";
                            tFont.FontHeightInPoints = 12;
                            // These settings change the style object the caller passed in, not a
                            // copy. In the staff commission path that object is the content style,
                            // so every content cell shares them.
                            cellStyle.Alignment = HorizontalAlignment.Center;   //水平居中
                            cellStyle.VerticalAlignment = VerticalAlignment.Center;//垂直居中
                            cellStyle.WrapText = true;
                            cellStyle.Indention = 0;//文本起始缩进
                            // The upper cell is styled for every column, even where it stays empty
                            // inside a group merge.
                            nameCellBottom.CellStyle = cellStyle;
                            // Columns 1 to 3 have one heading over two rows. Columns 4, 7 and 10
                            // each start a three-column group whose group name goes in the upper
                            // row. Other columns show only their own name.
                            if (columnt_index <= 3)
                            {
                                // This column has a single heading, so rows 2 and 3 are merged.
                                CellRangeAddress cr = new CellRangeAddress(2, 3, columnt_index, columnt_index);
                                sh.AddMergedRegion(cr);
                                nameCellBottom.SetCellValue(name);
                            }
                            switch (columnt_index)
                            {
                                // The group heading spans this column and the next two on row 2.
                                // The group's own columns keep their names on row 3.
                                case 4: //提成次数 3列
                                    CellRangeAddress cr4 = new CellRangeAddress(2, 2, columnt_index, columnt_index + 2);
                                    sh.AddMergedRegion(cr4);
                                    nameCellBottom.SetCellValue("提成次数");
                                    break;
                                case 7: //销售额 3列
                                    CellRangeAddress cr7 = new CellRangeAddress(2, 2, columnt_index, columnt_index + 2);
                                    sh.AddMergedRegion(cr7);
                                    nameCellBottom.SetCellValue("销售额");
                                    break;
                                case 10: //提成金额 3列
                                    CellRangeAddress cr3 = new CellRangeAddress(2, 2, columnt_index, columnt_index + 2);
                                    sh.AddMergedRegion(cr3);
                                    nameCellBottom.SetCellValue("提成金额");
                                    break;
                                default:
                                    break;
                            }

                            // An empty description still takes a column, so the group positions do
                            // not shift.
                            if (!string.IsNullOrEmpty(name))
                            {
                                nameCellTop.SetCellValue(name);
                            }
                            else
                            {
                                nameCellTop.SetCellValue("");
                            }
                            nameCellTop.CellStyle = cellStyle;
                            // Each header column is set to 6328 units, about 24.7 characters, as
                            // in SetTitle.
                            sh.SetColumnWidth(columnt_index, 6328);
                            columnt_index++;



                        }
                    }
                }
            }
        }
    }
}
