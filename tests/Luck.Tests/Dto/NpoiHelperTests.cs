/*
 * Builds Excel workbooks with NpoiHelper and reads the returned bytes back with NPOI's HSSF reader
 * to check what each cell holds. Read wraps the byte array in a MemoryStream, and Text walks from
 * row to cell with null-conditional calls, so a missing row or cell gives null rather than
 * throwing; Assert.Null uses that to prove a column or row is absent. The two row types carry
 * Description and Ignore attributes that decide which properties become export columns and their
 * header text. A JSON array of module names, passed as the last argument, decides which account
 * columns survive.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Luck.Common.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.NPOI;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace Luck.Tests.Dto
{
    public class NpoiHelperTests
    {
        private class ReportRow
        {
            /// <summary>
            /// Id has no Description, and the export shows no Id column; the first column is the
            /// running number 序号 instead.
            /// </summary>
            public string Id { get; set; }
            [Description("会员姓名")]
            public string Name { get; set; }
            [Description("消费金额")]
            public decimal Amount { get; set; }
            /// <summary>
            /// Password carries both Ignore and Description, and 密码 never appears among the
            /// headers, so Ignore wins.
            /// </summary>
            [Ignore]
            [Description("密码")]
            public string Password { get; set; }
            /// <summary>
            /// Birthday has no Description and is absent from every header row checked below.
            /// </summary>
            public System.DateTime Birthday { get; set; }
            [Description("本金余额")]
            public decimal MemCapitalMoney { get; set; }
            [Description("次数")]
            public int Times { get; set; }
        }

        /// <summary>
        /// Every property here is described, so the last test can show which of them the module
        /// list alone removes.
        /// </summary>
        private class AccountRow
        {
            [Description("会员姓名")]
            public string Name { get; set; }
            [Description("账户类型")]
            public string AccountType { get; set; }
            [Description("油品钱包")]
            public decimal PetrolMoney { get; set; }
            [Description("本金余额")]
            public decimal MemCapitalMoney { get; set; }
        }

        private static IWorkbook Read(byte[] content)
        {
            return new HSSFWorkbook(new MemoryStream(content));
        }

        /// <summary>
        /// Only text cells are read this way; the numeric sequence column is read through
        /// NumericCellValue at its own asserts.
        /// </summary>
        private static string Text(ISheet sheet, int row, int col)
        {
            return sheet.GetRow(row)?.GetCell(col)?.StringCellValue;
        }

        [Fact]
        public void BatchTemplateMarksRequiredColumnsAndListsChoicesAndRules()
        {
            // A value of 1 marks a required column, which gets a leading "*" in the header row; 0
            // leaves the name as it is.
            var head = new Dictionary<string, int> { { "商品编号", 0 }, { "进货数量", 1 } };
            // 供应商 has a rule but no template column, and it is still written to the notes sheet.
            var rules = new Dictionary<string, string> { { "商品编号", "商品列表中的编码" }, { "进货数量", "只能填写正整数" }, { "供应商", "填写编号" } };
            var suppliers = new List<IDNameModelDto> { new IDNameModelDto { id = "9001", name = "甲" }, new IDNameModelDto { id = "9002", name = "乙" } };

            var wb = Read(NpoiHelper.BatchTemplateToExcel(head, "批量进货模板", rules, "*号为必填项", suppliers, 1));

            var template = wb.GetSheetAt(0);
            // The template sheet is named 批量操作 whatever title is passed, with the title in row 0,
            // the hint in row 1 and the headers in row 2.
            Assert.Equal("批量操作", template.SheetName);
            Assert.Equal("批量进货模板", Text(template, 0, 0));
            Assert.Equal("*号为必填项", Text(template, 1, 0));
            Assert.Equal("商品编号", Text(template, 2, 0));
            Assert.Equal("*进货数量", Text(template, 2, 1));

            var notes = wb.GetSheet("导入说明");
            Assert.Equal("供应商", Text(notes, 0, 0));
            Assert.Equal("甲", Text(notes, 2, 0));
            // The list starts at row 2, with the name in column 0 and the id in column 1, one
            // supplier per row.
            Assert.Equal("9002", Text(notes, 3, 1));
            // Rules share the rows of the list, in their own columns, and run past its end.
            Assert.Equal("进货数量", Text(notes, 3, 5));
            // Three rules fill rows 2, 3 and 4, while two suppliers fill only rows 2 and 3, so row
            // 4 has a rule but no list cell.
            Assert.Equal("填写编号", Text(notes, 4, 6));
            Assert.Null(Text(notes, 4, 0));
        }

        [Fact]
        public void ExportTakesDescribedColumnsInOrderAndLeavesIdIgnoredAndOtherTypesOut()
        {
            var rows = new List<ReportRow>
            {
                new ReportRow { Id = "1", Name = "张三", Amount = 12.5m, Password = "x", MemCapitalMoney = 3m, Times = 2 },
                new ReportRow { Id = "2", Name = "李四", Amount = 0m, MemCapitalMoney = 4m, Times = 7 }
            };

            var sheet = Read(NpoiHelper.ExportToExcel(rows, "消费报表", "2024-01-01 至 2024-01-31", "ignored")).GetSheetAt(0);

            // Unlike the batch template, this sheet is named sheet1 and the title does not change
            // it.
            Assert.Equal("sheet1", sheet.SheetName);
            Assert.Equal("消费报表", Text(sheet, 0, 0));
            Assert.Equal("2024-01-01 至 2024-01-31", Text(sheet, 1, 0));
            // Headers follow the declaration order of the described, non-ignored properties, with
            // 序号 put in front.
            var header = new[] { "序号", "会员姓名", "消费金额", "本金余额", "次数" };
            for (int i = 0; i < header.Length; i++)
                Assert.Equal(header[i], Text(sheet, 2, i));
            Assert.Null(sheet.GetRow(2).GetCell(header.Length));
            // Numbering starts at 1 and is stored as a number, while the other values are written
            // as text: 12.5m gives "12.5" and 3m gives "3".
            Assert.Equal(1, sheet.GetRow(3).GetCell(0).NumericCellValue);
            Assert.Equal(new[] { "张三", "12.5", "3", "2" }, new[] { Text(sheet, 3, 1), Text(sheet, 3, 2), Text(sheet, 3, 3), Text(sheet, 3, 4) });
            Assert.Equal(2, sheet.GetRow(4).GetCell(0).NumericCellValue);
            Assert.Equal("7", Text(sheet, 4, 4));
        }

        [Fact]
        public void ExportWithoutTheGiveAccountModuleDropsTheAccountColumnsAndWithoutDateStartsHeadersOnRowOne()
        {
            var rows = new List<ReportRow> { new ReportRow { Name = "王五", Amount = 1m, MemCapitalMoney = 5m, Times = 1 } };

            // An empty date string removes row 1, so the headers move up to row 1; with only
            // "oils.oilsaccount" in the module list, the 本金余额 column goes.
            var sheet = Read(NpoiHelper.ExportToExcel(rows, "会员报表", "", "", "[\"oils.oilsaccount\"]")).GetSheetAt(0);

            Assert.Equal("会员报表", Text(sheet, 0, 0));
            Assert.Equal(new[] { "序号", "会员姓名", "消费金额", "次数" }, new[] { Text(sheet, 1, 0), Text(sheet, 1, 1), Text(sheet, 1, 2), Text(sheet, 1, 3) });
            Assert.Equal("1", Text(sheet, 2, 3));
            // Times moves from column 4 to 3, so column 4 of the data row is empty.
            Assert.Null(sheet.GetRow(2).GetCell(4));
        }

        [Fact]
        public void ExportWithoutTheOilAndGiveAccountModulesDropsTheirColumnsAndTheAccountType()
        {
            var rows = new List<AccountRow> { new AccountRow { Name = "赵六", AccountType = "储值", PetrolMoney = 8m, MemCapitalMoney = 5m } };

            // With only "member" listed, 账户类型, 油品钱包 and 本金余额 all go, leaving just the number and
            // the name.
            var sheet = Read(NpoiHelper.ExportToExcel(rows, "会员报表", "", "", "[\"member\"]")).GetSheetAt(0);

            Assert.Equal(new[] { "序号", "会员姓名" }, new[] { Text(sheet, 1, 0), Text(sheet, 1, 1) });
            Assert.Null(sheet.GetRow(1).GetCell(2));
        }
    }
}
