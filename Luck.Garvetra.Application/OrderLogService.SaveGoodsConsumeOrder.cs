/*
 * Saves a goods consume bill in a fixed order. It refuses a bill with no detail lines, opens the
 * consume save, adds the lines and checks the staff rule. It then pays and applies activities and
 * coupons, stopping at the first refusal. Finally it ends the save and, only when that succeeds,
 * settles the named deposits and uploads the receipt. The count-card holds gathered on the way are
 * left in the caller's list.
 */
using System.Collections.Generic;
using System.Linq;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.DTO;

namespace Luck.Garvetra.Application
{
    public partial class OrderLogService
    {
        /// <summary>
        /// 商品消费、计次消费、套餐消费: goods lines out of stock, count-card lines off the member's
        /// cards (their holds handed back in countCardUseIds for the caller to release), paid by
        /// the bill's payments with its activities and coupons; a resting order named by
        /// Order.OrderID is settled by it, and its deposits then settled (RegressionDepositList).
        /// </summary>
        public ToResultJson SaveGoodsConsumeOrder(GoodsConsumeBillDto inputDto, ref List<string> countCardUseIds, int IsSupplement = 0)
        {
            if (inputDto.Details == null || !inputDto.Details.Any())
            {
                return new ToResultJson(0, "300049");
            }
            // Because the list is passed by ref, the caller also receives the list made here, with
            // whatever holds AddConsumeDetails appends.
            if (countCardUseIds == null)
            {
                countCardUseIds = new List<string>();
            }
            ConsumeSave s;
            var refused = BeginConsumeSave(inputDto.Order, inputDto, inputDto.MemberPwd, inputDto.DaughterID,
                (int)OrderTypeEnum.GoodsConsume, BillTypeEnum.OrderLog, IsSupplement, out s);
            if (refused != null)
            {
                return refused;
            }
            refused = AddConsumeDetails(s, inputDto.Details, ref countCardUseIds);
            if (refused != null)
            {
                return refused;
            }
            // The staff rule applies only to offline bills and only while IsConsumeMandatoryStaff
            // is 1. Staff named on the bill as a whole or on any single detail line both satisfy
            // it.
            if (!s.IsOnline && SysArguments.IsConsumeMandatoryStaff == 1 && !s.Staffs.Any() && !inputDto.Details.Any(p => p.Staffs != null && p.Staffs.Any()))
            {
                return new ToResultJson(0, "990130");
            }
            // Each step after ?? runs only when the one before returned null. The first refusal is
            // returned, and the later steps are skipped.
            refused = PayConsumeOrder(s) ?? UseConsumeActivities(s, inputDto.Activities, (int)ActTypeEnum.消费) ?? UseConsumeConpons(s, inputDto.Conpons);
            if (refused != null)
            {
                return refused;
            }
            // A bill made only of count-card lines passes no SMS key. One goods line among them is
            // enough for the HYCPXFTZ key.
            var smsKey = s.Details.Any(p => p.GoodsType != (int)OrderDetailGoodsTypeEnum.CountCard) ? "HYCPXFTZ" : null;
            var result = EndConsumeSave(s, inputDto.APIVersionNumber, smsKey);
            if (result.status == 1)
            {
                // Deposits are settled only after a successful save, using the first entry's
                // BillCode for the whole list. A failed settlement keeps status 1 and only
                // replaces the message.
                if (inputDto.RegressionDepositList != null && inputDto.RegressionDepositList.Any())
                {
                    var deposit = new AdvanceChargeService(_WorkContext).HandleDepositSettlement(s.Order.MemID, inputDto.RegressionDepositList[0].BillCode, 0, s.Order, s.Order.CreateTime, inputDto.RegressionDepositList);
                    if (deposit.status != 1)
                    {
                        result.msg = deposit.msg;
                    }
                }
                UploadConsumeReceipt(s.Order, inputDto.IotReceiptSend, inputDto.IotAlipayUID, inputDto.IotDeviceID, inputDto.IotFtoken, s.Payments);
            }
            return result;
        }
    }
}
