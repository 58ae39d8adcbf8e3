/*
 * Handles a buyer's reminder to ship a mall order. It loads the order's receiving-way record for
 * the current company and lets a reminder through only if none was sent before or the last one is
 * at least 24 hours old. When a reminder is accepted, the code raises RemindCount, stamps
 * RemindTime and commits.
 */
using System;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.Domain.Repository.WeChat;
using Luck.Garvetra.Domain.IRepository.WeChat;
using Luck.Common.Extensions;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 微商城订单领取方式 服务类
    /// </summary>
    public class WxMallOrderReceivingWayService : ServiceBase
    {
        private readonly IWxMallOrderReceivingWayRepository _wx_mall_order_receiving_wayRepository;
        private readonly IWxMallOrderRepository _WxMallOrderRepository;
        /// <summary>
        /// 构造函数
        /// </summary>

        public WxMallOrderReceivingWayService(ChainWorkContext _WorkContext): base(_WorkContext)
        {
            _wx_mall_order_receiving_wayRepository = new WxMallOrderReceivingWayRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _WxMallOrderRepository = new WxMallOrderRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// Id is the order ID. Status stays 0 on every early return, and the message gives the
        /// reason.
        /// </summary>
        public ToResultJson RemindOrder(string Id)
        {
            //判断是否可以提醒发货，24小时内不可重复提交
            ToResultJson toResultJson = new ToResultJson(0, "");
            var exist = _wx_mall_order_receiving_wayRepository.Find(p => p.OrderID == Id && p.CompID == _WorkContext.CompID);
            if (exist == null)
            {
                toResultJson.msg = "物流信息不存在";
                return toResultJson;
            }
            // A zero RemindCount means no reminder has been sent yet, so the time check is
            // skipped.
            if (exist.RemindCount != 0)
            {
                //判断提醒是否超过24小时
                DateTime currentTime = System.DateTime.Now;
                // RemindTime is stored as a number. It is formatted into a date string and parsed
                // back so it can be compared with the current time.
                DateTime remindTime = Convert.ToDateTime(
                    exist.RemindTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));
                TimeSpan ts = currentTime.Subtract(remindTime);
                double min = ts.TotalHours;
                // Example: a last reminder 10 hours ago gives 10 and is rejected. One 30 hours ago
                // is accepted and the counter goes up.
                if (min < 24)
                {
                    toResultJson.status = 0;
                    
                    toResultJson.msg = "工作人员正在处理请勿重复操作";
                    return toResultJson;
                }
                else
                {
                    exist.RemindCount += 1;
                    exist.RemindTime = DateTime.Now.ToLongValue();
                }
            }
            else
            {
                exist.RemindCount += 1;
                exist.RemindTime = DateTime.Now.ToLongValue();
            }
            _wx_mall_order_receiving_wayRepository.Update(exist);
            // The returned status reflects only whether the commit succeeded.
            toResultJson.status = _UnitOfWork.Commit() ? 1 : 0;
            if (toResultJson.status == 1)
            {
                toResultJson.msg = "提醒发货成功";
            }
            else
            {
                toResultJson.msg = "提醒发货失败";
            }
            return toResultJson;
        }        
    }
}
