using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Core;
using Luck.Tests.Stubs;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Job 24, batch import: DownBatchTemplateExcel writes the template of the type the caller
    /// sends (1 purchase ... 6 stocktaking) and answers its address; no type gets 009904.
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
    }
}
