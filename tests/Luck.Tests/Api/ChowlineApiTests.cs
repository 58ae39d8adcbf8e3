/*
 * One test fires 48 concurrent ChowlineOrderConsume calls at a shop with a single queue class and
 * checks that no number is granted twice. The rows and the class cache are cleared before and
 * after, so numbering starts from the seeded class alone.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dapper;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Taking a queue number (ChowlineOrderConsume): customers who ask at the same moment (six times eight at once) each get
    /// their own number or are told to try again, never one number twice.
    /// </summary>
    public class ChowlineApiTests
    {
        private const int CompId = 983343;
        private const string ShopId = "api-shop-43";

        public ChowlineApiTests()
        {
            ConfigureManager.Init();
        }

        [Fact]
        public void Customers_asking_at_once_never_share_a_number()
        {
            ApiCall.DeleteRows(CompId, new[] { "tbl_chowline_classify", "tbl_chowline_order", "tbl_chowline_config" });
            new ChowlineClassifyService(ApiCall.Company(CompId, ShopId)).RemoveCacheList();
            // The PeopleCount 2 of every call falls within this class's range of 1 to 4.
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute("INSERT INTO tbl_chowline_classify (Id, CompID, ShopId, Name, PeopleMin, PeopleMax, WaitTime, Tag) VALUES ('c43-small', @CompId, @ShopId, '小桌', 1, 4, 10, 'A')", new { CompId, ShopId });
            try
            {
                const int customers = 8;
                var tickets = Enumerable.Range(0, 6).SelectMany(round =>
                {
                    // A new Barrier of eight per round releases the eight calls together, once
                    // each has built its request.
                    var start = new Barrier(customers);
                    // ToList starts all eight tasks before any Result is read. If Result were read
                    // lazily, the first task would wait at the barrier for seven tasks that never
                    // start.
                    return Enumerable.Range(0, customers).Select(i => Task.Run(() =>
                    {
                        var api = ApiCall.With(new GeneralInterfaceController(), new { PeopleCount = 2, OpenID = "c43-open-" + round + "-" + i }, ApiCall.Company(CompId, ShopId));
                        start.SignalAndWait();
                        return api.ChowlineOrderConsume(null);
                    })).ToList().Select(t => t.Result).ToList();
                }).ToList();
                // At least one call must get a number; each refusal must carry the try-again
                // message, and the granted numbers must all differ.
                Assert.Contains(tickets, t => t.status == 1);
                Assert.All(tickets.Where(t => t.status == 0), t => Assert.Equal("取号拥挤，请稍后重试", t.msg));
                var numbers = tickets.Where(t => t.status == 1).Select(t => ((ChowlineOrderTicketDto)t.data).ChowlineNo).ToList();
                Assert.Equal(numbers.Count, numbers.Distinct().Count());
            }
            finally
            {
                ApiCall.DeleteRows(CompId, new[] { "tbl_chowline_classify", "tbl_chowline_order" });
                new ChowlineClassifyService(ApiCall.Company(CompId, ShopId)).RemoveCacheList();
            }
        }
    }
}
