/*
 * Drives the shift-handover actions for one company whose operator has a seeded open shift.
 * Payment, consume and member config rows and a walk-in card are seeded alongside it. The test
 * counts the shift, hands it over, checks both shift rows in the table, and asks BusinessService
 * to reprint a shift that does not exist. It then switches to an operator with no shift. Clean
 * wipes every table in Tables for the company before and after.
 */
using Dapper;
using Luck.Common.Core;
using Luck.Garvetra.API.Controllers;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using MySql.Data.MySqlClient;
using Xunit;

namespace Luck.Tests.Api
{
    /// <summary>
    /// Shift turnover: the operator's open shift (the row a new company's initialisation
    /// writes, beside its walk-in card) is counted up by GetShiftTurnOverData and handed over by SaveShiftTurnOverData, which
    /// closes it with its remark and opens the next one; an operator with no open shift gets 999999.
    /// Reprinting a shift that is not there (NewPrintTicket) answers the shift's 300901, not an empty ticket.
    /// </summary>
    public class ShiftTurnoverApiTests
    {
        private const int CompId = 982222;
        /// <summary>
        /// Clean deletes from each of these tables by CompID.
        /// </summary>
        private const string Tables = "user_shift_turnover_statistics,tbl_member_card,sys_payment_config,sys_consume_config,sys_member_config";

        private static void Clean()
        {
            using (var conn = new MySqlConnection(ApiCall.Business()))
                foreach (var table in Tables.Split(','))
                    conn.Execute($"DELETE FROM {table} WHERE CompID=@CompId", new { CompId });
        }

        [Fact]
        public void The_open_shift_is_counted_and_handed_over_and_the_next_one_opened()
        {
            ConfigureManager.Init();
            var context = ApiCall.Company(CompId, "api-shop-22");
            context.User = new OnlineUser { UID = context.UID, CompID = CompId };
            Clean();
            // TurnOverStatus 0 marks the open shift, which the counts below rely on. Times are
            // yyyyMMddHHmmss numbers, and the detail columns start as a single space or empty.
            using (var conn = new MySqlConnection(ApiCall.Business()))
                conn.Execute(@"INSERT INTO user_shift_turnover_statistics (Id, CompID, ShopID, OperatorUid, StatisticalTime, TurnOverStatus, TurnOverTime, OpenCardDetail, ConsumeDetail, PreferentialDetail, TopUpDetail, RechargeCountDetail, RechargeCountPreferentialDetail, ReturnGoodsDetail, TotalInComeDetail, Remark)
                    VALUES ('api22-shift', @CompId, 'api-shop-22', @Uid, 20240101080000, 0, 20240101080000, ' ', ' ', '', ' ', ' ', '', ' ', ' ', '');
                    INSERT INTO sys_payment_config (Id, CompID, MemberDefaultPayment, SankeDefaultPayment, PaymentConfig) VALUES ('api22-pay', @CompId, '002', '001', '[{""code"":""001"",""name"":""现金""}]');
                    INSERT INTO sys_consume_config (Id, CompID) VALUES ('api22-consume', @CompId);
                    INSERT INTO tbl_member_card (Id, CardID, CardName, Mobile, LevelID, ShopID, CompID) VALUES ('api22-walkin', '0000', '散客', '', 'api22-walkin', 'api-shop-22', @CompId);
                    INSERT INTO sys_member_config (Id, CompID, MemberDefaultPwd) VALUES ('api22-member', @CompId, '123456');", new { CompId, Uid = context.UID });
            // The argument cache is dropped so the new config rows are read.
            new SysArgumentService(context).RemoveCacheList();
            try
            {
                // The action takes no parameter, so an empty JSON body is sent.
                var counted = ApiCall.With(new GeneralInterfaceController(), "{}", context).GetShiftTurnOverData();
                Assert.True(counted.status == 1, counted.code + " " + counted.msg);

                // Only a remark is sent; the shift handed over is the operator's open one.
                var handed = ApiCall.With(new GeneralInterfaceController(), new { Remark = "晚班交接" }, context).SaveShiftTurnOverData(null);
                Assert.True(handed.status == 1, handed.code + " " + handed.msg);
                using (var conn = new MySqlConnection(ApiCall.Business()))
                {
                    // The seeded row must now be closed, with status 1, and carry the remark.
                    Assert.Equal("晚班交接", conn.ExecuteScalar<string>("SELECT Remark FROM user_shift_turnover_statistics WHERE Id='api22-shift' AND TurnOverStatus=1"));
                    // Exactly one open row remains for the operator: the new one, since the seeded
                    // row is now closed.
                    Assert.Equal(1, conn.ExecuteScalar<int>("SELECT COUNT(*) FROM user_shift_turnover_statistics WHERE CompID=@CompId AND OperatorUid=@Uid AND TurnOverStatus=0", new { CompId, Uid = context.UID }));
                }

                // OrderType 913 with an id that has no row.
                var reprint = new BusinessService(context).NewPrintTicket(new Luck.Garvetra.DTO.PrintTicketParamDto { OrderType = 913, OrderID = "api22-none" });
                Assert.Equal(0, reprint.status);
                Assert.Equal("300901", reprint.code);

                // Another UID in the same company has no shift row.
                context.User = new OnlineUser { UID = "api22-other", CompID = CompId };
                Assert.Equal("999999", ApiCall.With(new GeneralInterfaceController(), "{}", context).GetShiftTurnOverData().code);
            }
            finally
            {
                Clean();
            }
        }
    }
}
