using System;
using System.Linq;
using System.Web;
using Luck.Tests.Stubs;
using Luck.Utils.Printer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Luck.Tests.Print
{
    /// <summary>
    /// A consume ticket as the cashier sends it to CloudPrint (template, order, detail lines),
    /// pushed through LuckPrinter to a cloud printer's stand-in, and what that stand-in was sent.
    /// </summary>
    static class PrintTicket
    {
        public static string Json(string title, params string[] goods) => JsonConvert.SerializeObject(new
        {
            template = new
            {
                header = new[] { new { name = "店名", key = "ShopName", size = 11, align = "left", value = title, enable = 1 } },
                top = new[] { new { name = "单号", key = "OrderCode", size = 9, align = "left", value = "NO20240305001", enable = 1 } }
            },
            order = new { TotalNum = goods.Length, TotalMoney = 10m * goods.Length, DiscountMoney = 10m * goods.Length, Payments = new[] { new { PaymentName = "微信", PayAmount = 10m * goods.Length } } },
            details = goods.Select(g => new { GoodsType = 1, GoodsName = g, Number = 1m, DiscountPrice = 10m, TotalMoney = 10m, MeasureUnit = "" }).ToArray()
        });

        /// <summary>Pushes the ticket to the printer SN and returns the form the stand-in kept.</summary>
        public static System.Collections.Specialized.NameValueCollection Push(eCloudPrinter printer, string service, string sn, eTicketPageWidth width, string ticket, string appId = "luck-app", string appKey = "luck-key")
        {
            StandIns.Use();
            // The printers read each answer but never close it; every call goes through the one
            // proxy, so the default two connections a host would run out within a few tickets.
            System.Net.ServicePointManager.DefaultConnectionLimit = 64;
            var result = LuckPrinter.PuchTicketMsg(TicketTypeEnum.QuickConsume, ticket, new PrinterPushData
            {
                printer = printer,
                pageWidth = width,
                APPID = appId,
                APPKEY = appKey,
                SN = sn,
                Copies = 1
            });
            if (result.status != 1) throw new InvalidOperationException($"print refused: {result.code} {result.msg}");
            JObject kept = StandIns.Find(service, sn);
            // the form as the stand-in read it (HttpUtility here would turn this process's settings to System.Web's)
            var form = new System.Collections.Specialized.NameValueCollection();
            foreach (var field in (JObject)kept["form"]) form[field.Key] = (string)field.Value;
            return form;
        }
    }
}
