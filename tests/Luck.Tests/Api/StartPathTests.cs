using System;
using Luck.Garvetra.API.Filters;
using Newtonsoft.Json;
using Xunit;

namespace Luck.Tests.Api
{
    public class StartPathTests
    {
        private class Row
        {
            public DateTime CreateTime { get; set; }
            public DateTime? PayTime { get; set; }
            public string Name { get; set; }
        }

        [Fact]
        public void JsonFormatterWritesDatesInTheApiFormatAndLeavesNullsOut()
        {
            var settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, ContractResolver = new NullToEmptyStringResolver() };
            var json = JsonConvert.SerializeObject(new Row { CreateTime = new DateTime(2024, 5, 6, 7, 8, 9), PayTime = new DateTime(2024, 1, 2, 3, 4, 5) }, settings);
            Assert.Equal("{\"CreateTime\":\"2024-05-06 07:08:09\",\"PayTime\":\"2024-01-02 03:04:05\"}", json);
        }
    }
}
