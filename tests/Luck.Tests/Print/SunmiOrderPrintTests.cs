/*
 * Runs Luck.Common.Print's SunmiFunc.PrinterData against a throwaway HttpListener on a free
 * loopback port. The listener answers every request with the same JSON body and the theory's
 * status code. Three order tickets go out one after another, each bounded to ten seconds, while
 * the host's connection limit is two, so the third call only gets a connection if the earlier
 * replies gave theirs back. A 200 answer is expected back as its body, and a 202 as the text
 * HttpState:Accepted.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Luck.Common.Print;
using Xunit;

namespace Luck.Tests.Print
{
    /// <summary>
    /// Order tickets sent to a Sunmi cloud printer (Luck.Common.Print's SunmiFunc), against a local
    /// listener of its own so that its connection limit is the default two, not the stand-ins' raised one.
    /// </summary>
    public class SunmiOrderPrintTests
    {
        [Theory]
        [InlineData(200, "{\"code\":\"10000\",\"msg\":\"SUCCESS\"}")]
        [InlineData(202, "HttpState:Accepted")]
        public void Order_tickets_printed_one_after_another_each_get_the_printer_reply(int status, string expected)
        {
            // Port 0 lets the system pick a free port, and the socket is stopped at once so
            // HttpListener can bind that same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var url = "http://127.0.0.1:" + port + "/v1/printer/pushContent";
            var printer = new HttpListener();
            printer.Prefixes.Add("http://127.0.0.1:" + port + "/");
            printer.Start();
            Task.Run(() =>
            {
                while (printer.IsListening)
                {
                    // GetContext blocks until a request arrives; once Close runs in the finally,
                    // it throws and this background loop ends.
                    var c = printer.GetContext();
                    var body = Encoding.UTF8.GetBytes("{\"code\":\"10000\",\"msg\":\"SUCCESS\"}");
                    c.Response.StatusCode = status;
                    c.Response.ContentLength64 = body.Length;
                    c.Response.OutputStream.Write(body, 0, body.Length);
                    c.Response.Close();
                }
            });
            ServicePointManager.FindServicePoint(new Uri(url)).ConnectionLimit = 2;
            var model = new SMPrinterModel { addurl = url, app_id = "sm-app", app_key = "sm-key", msn = "SM" + port };
            var ticket = "{\"template\":{},\"order\":{},\"details\":[]}";
            try
            {
                for (int i = 0; i < 3; i++)
                {
                    // The call runs on its own task so that Wait can cap it at ten seconds instead
                    // of letting the test hang.
                    var print = Task.Run(() => SunmiFunc.PrinterData(TicketTypeEnum.GoodsConsume, ticket, eTicketPageWidth.P58MM, model, null));
                    Assert.True(print.Wait(TimeSpan.FromSeconds(10)), "print " + (i + 1) + " got no reply");
                    Assert.Equal(expected, print.Result);
                }
            }
            finally
            {
                printer.Close();
            }
        }
    }
}
