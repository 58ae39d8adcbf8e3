using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.DTO;

namespace Luck.Garvetra.Application
{
    public partial class OrderLogService
    {
        /// <summary>
        /// 快速消费: an amount with no goods lines, paid by the bill's payments, with the consume
        /// activities and coupons it names. IsSupplement 1 is a bill completed after its online
        /// payment (any payment type the company ever had is then accepted). A self-pay bill names
        /// the shop and operator it is taken for.
        /// </summary>
        public ToResultJson SaveQuickConsumeOrder(QuickConsumeBillDto inputDto, int IsSupplement = 0)
        {
            ConsumeSave s;
            var refused = BeginConsumeSave(inputDto.Order, inputDto, inputDto.MemberPwd, inputDto.DaughterID,
                (int)OrderTypeEnum.QuickConsume, BillTypeEnum.OrderLog, IsSupplement, out s);
            if (refused != null)
            {
                return refused;
            }
            var model = s.Order;
            model.OpenID = inputDto.OpenID;
            if (!string.IsNullOrWhiteSpace(inputDto.ShopID))
            {
                model.ShopID = inputDto.ShopID;
            }
            if (!string.IsNullOrWhiteSpace(inputDto.MasterId))
            {
                model.CreateUid = inputDto.MasterId;
            }
            //快速消费按实收金额得积分
            if (s.Member.CardID != "0000" && s.Level != null)
            {
                var realMoney = (model.DiscountMoney - model.ActivityAmount - model.CouponAmount - model.ZeroAmount - model.SingleAmount) * s.Percent;
                model.TotalPoint = CommonUtil.Precision(realMoney * s.Level.PointPercent, SysArguments.PointPrecision);
            }
            refused = PayConsumeOrder(s) ?? UseConsumeActivities(s, inputDto.Activities, (int)ActTypeEnum.消费) ?? UseConsumeConpons(s, inputDto.Conpons);
            if (refused != null)
            {
                return refused;
            }
            var result = EndConsumeSave(s, inputDto.APIVersionNumber, "HYKSXFTZ");
            if (result.status == 1)
            {
                UploadConsumeReceipt(model, inputDto.IotReceiptSend, inputDto.IotAlipayUID, inputDto.IotDeviceID, inputDto.IotFtoken, s.Payments);
            }
            return result;
        }
    }
}
