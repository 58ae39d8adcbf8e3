using System.IO;
using System.Linq;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Core;
using Luck.Tests.Stubs;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.UserModel;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Batch import: DownBatchTemplateExcel writes the template of the type the caller
    /// sends (1 purchase ... 6 stocktaking) and answers its address; no type gets 009904.
    /// BatchOperationDataValidationByExcel checks an uploaded sheet row by row and answers the
    /// count of good rows and each bad row's error.
    /// </summary>
    public class BatchTemplateApiTests
    {
        [Fact]
        public void The_template_of_the_type_sent_is_written()
        {
            ConfigureManager.Init();
            // the template is written to the OSS stand-in
            StandIns.Use();
            var context = ApiCall.Company(987502, "api-shop-e2");
            var purchase = ApiCall.With(new StatisticalReportController(), new { type = "1" }, context).DownBatchTemplateExcel(null);
            Assert.True(purchase.status == 1, purchase.code + " " + purchase.msg);
            Assert.Contains("批量进货模板", (string)purchase.data);
            Assert.Contains("批量盘点模板", (string)ApiCall.With(new StatisticalReportController(), new { type = "6" }, context).DownBatchTemplateExcel(null).data);

            Assert.Equal("009904", ApiCall.With(new StatisticalReportController(), new { page = "1" }, context).DownBatchTemplateExcel(null).code);
        }

        [Fact]
        public void A_filled_points_sheet_answers_its_good_rows_and_the_bad_rows_error()
        {
            ConfigureManager.Init();
            StandIns.Use();
            var context = ApiCall.Company(987502, "api-shop-e2");
            // the points template's layout (heads on its third row), filled with two rows
            var book = new HSSFWorkbook();
            var sheet = book.CreateSheet("批量操作");
            var cells = new[] { new[] { "*会员卡号", "会员姓名", "*操作类型", "*变动数量" }, new[] { "26001", "张三", "1", "10" }, new[] { "0000", "散客", "1", "5" } };
            for (int r = 0; r < cells.Length; r++)
            {
                var row = sheet.CreateRow(r + 2);
                for (int c = 0; c < 4; c++) row.CreateCell(c).SetCellValue(cells[r][c]);
            }
            var content = new MemoryStream();
            book.Write(content);
            var path = LuckObjectStorage.ObjectStorageInstance.GetReportExcelUrl(987502, "积分变动26.xls", content.ToArray());

            // the tests' config has no ImageDomain: the path is handed with the stand-in's address of the bucket
            var body = new { TaskType = "8", OssPath = "http://luck-tests.oss-cn-hangzhou.aliyuncs.com" + path };
            var reply = ApiCall.With(new StatisticalReportController(), body, context).BatchOperationDataValidationByExcel();
            Assert.Equal(0, reply.status);
            var data = JObject.FromObject(reply.data);
            Assert.Equal(1, (int)data["count"]);
            Assert.Equal("积分变动26.xls", (string)data["filename"]);
            Assert.Equal("第 5 行  会员卡号不可为散客; ", (string)data["errmsglist"].Single());
        }
    }
}
