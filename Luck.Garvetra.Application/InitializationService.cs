/*
 * Decides whether the current company may start a data initialization. It returns status 0 with a
 * message at the first check that fails, or status 1 with code "000000" when every check passes.
 * The checks run in this order: the company is found by code, a contact mobile is set,
 * DoTaskLogService finds no pending or running initialization task, no earlier initialization time
 * is recorded, the company has converted to official, and it is still inside the allowed window.
 */
using Luck.Server.Application;
using Luck.Server.DTO;
using Luck.Server.Domain;
using Luck.Garvetra.Core;
using System;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Application
{
    public class InitializationService : ServiceBase
    {
        public InitializationService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
        }

        public ToResultJson IsInitializationData()
        {
            var compService = new CompService();
            var info = compService.GetCompInfoByCode(_WorkContext.CompCode);
            if (info == null)
            {
                return new ToResultJson(0, "009905", "企业信息不存在，请重新登录后尝试");
            }
            //查看是否已经设置联系人信息
            if (string.IsNullOrWhiteSpace(info.LinkMobile))
            {
                return new ToResultJson(0, "009905", "企业未设置联系人信息,请联系客服完善企业资料");
            }

            //查询是否存在操作初始化的任务中
            var taskInfo = new DoTaskLogService(_WorkContext).FindInitializationTaskInfo();
            if (taskInfo != null && !string.IsNullOrWhiteSpace(taskInfo.Id))
            {
                return new ToResultJson(0, "009901", "该企业已存在初始化任务,请勿重复执行此操作");
            }
            //判断是否已经操作过
            if (info.InitchainTime > 0)
            {
                return new ToResultJson(0, "009901", "当前企业已经操作过初始化数据，不能重复操作");
            }
            var nowShortTime = DateTime.Now.ToShortValue();
            //判断该企业是否转正式
            if (info.ToOfficialTime == 0)
            {
                return new ToResultJson(0, "009901", "只有转正式企业才能初始化数据");
            }
            //企业转正式后三天
            var time = info.ToOfficialTime.ToShortInt();//企业转正式时间
            // Both values come from ToShortValue and ToShortInt; a difference of 2 passes, while 3
            // or more is rejected, matching the three-day message.
            if (nowShortTime - time >= 3)
            {
                return new ToResultJson(0, "009901", "企业转正式后三天内才能初始化数据");
            }
            return new ToResultJson(1, "000000");
        }
    }
}
