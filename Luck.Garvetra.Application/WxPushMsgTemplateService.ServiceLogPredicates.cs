/*
 * Selects service-log records by service name and scope. Each method accepts a record when its
 * ServiceName equals a fixed literal and either the record belongs to _WorkContext.ShopID with
 * IsPermanent 2 or 3, or its IsPermanent is 0 or 1, whatever its shop.
 */
namespace Luck.Garvetra.Application
{
    public partial class WxPushMsgTemplateService : ServiceBase
    {
        private bool IsWeixinNoticeServiceLog(Luck.Server.DTO.WelrelixValueServiceLog x)
        {
            // && binds tighter than ||, so the shop check applies only to IsPermanent 2 or 3. For
            // example, a "微信通知" log from another shop passes with IsPermanent 1 but fails with
            // IsPermanent 3.
            return x.ServiceName == "微信通知" && (x.ShopID == _WorkContext.ShopID && (x.IsPermanent == 2 || x.IsPermanent == 3) || (x.IsPermanent == 0 || x.IsPermanent == 1));
        }

        private bool IsWeixinNoticeServiceLogForSend(Luck.Server.DTO.WelrelixValueServiceLog x)
        {
            // Applies exactly the same test as IsWeixinNoticeServiceLog, as do the ForBatch and
            // ForQuery variants below.
            return x.ServiceName == "微信通知" && (x.ShopID == _WorkContext.ShopID && (x.IsPermanent == 2 || x.IsPermanent == 3) || (x.IsPermanent == 0 || x.IsPermanent == 1));
        }

        private bool IsMemberServiceLog(Luck.Server.DTO.WelrelixValueServiceLog x)
        {
            // Same scope rule, but matching the "会员久久" service name.
            return x.ServiceName == "会员久久" && (x.ShopID == _WorkContext.ShopID && (x.IsPermanent == 2 || x.IsPermanent == 3) || (x.IsPermanent == 0 || x.IsPermanent == 1));
        }

        private bool IsWeixinNoticeServiceLogForBatch(Luck.Server.DTO.WelrelixValueServiceLog x)
        {
            return x.ServiceName == "微信通知" && (x.ShopID == _WorkContext.ShopID && (x.IsPermanent == 2 || x.IsPermanent == 3) || (x.IsPermanent == 0 || x.IsPermanent == 1));
        }

        private bool IsWeixinNoticeServiceLogForQuery(Luck.Server.DTO.WelrelixValueServiceLog x)
        {
            return x.ServiceName == "微信通知" && (x.ShopID == _WorkContext.ShopID && (x.IsPermanent == 2 || x.IsPermanent == 3) || (x.IsPermanent == 0 || x.IsPermanent == 1));
        }

        private bool IsMemberServiceLogForQuery(Luck.Server.DTO.WelrelixValueServiceLog x)
        {
            // Identical to IsMemberServiceLog.
            return x.ServiceName == "会员久久" && (x.ShopID == _WorkContext.ShopID && (x.IsPermanent == 2 || x.IsPermanent == 3) || (x.IsPermanent == 0 || x.IsPermanent == 1));
        }
    }
}
