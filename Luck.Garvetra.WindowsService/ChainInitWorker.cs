using System;
using System.Threading;
using Luck.Common.Log4Net;
using Luck.Garvetra.Core;

namespace Luck.Garvetra.WindowsService
{
    /// <summary>
    /// The loop that this service ran on its own: every few seconds it takes the companies that
    /// registration left uninitialised (CompStatus 0) and writes their starting data, demo
    /// companies (State 2) with the trial set. The API starts it once, after ConfigureManager has
    /// loaded the SMS, payment and field settings it hands on.
    /// </summary>
    public static class ChainInitWorker
    {
        private static Timer _timer;
        private static int _running;

        public static void Start(int periodSeconds = 10)
        {
            if (_timer == null)
            {
                _timer = new Timer(state => RunOnce(), null, TimeSpan.Zero, TimeSpan.FromSeconds(periodSeconds));
            }
        }

        /// <summary>
        /// One pass over the waiting companies; a pass still running makes the next tick skip.
        /// </summary>
        public static void RunOnce()
        {
            if (Interlocked.Exchange(ref _running, 1) == 1)
            {
                return;
            }
            try
            {
                var service = new ChainInitService();
                foreach (var item in service.GetChainInitList())
                {
                    try
                    {
                        var flavors = service.ReadGoodsFlavorJson();
                        int smsNum = service.GetSMSNumber(item);
                        var result = item.State == 2
                            ? service.InitChainBasicDataForTrial(item, ConfigureManager.TemplateConfig, ConfigureManager.WildcardConfig, ConfigureManager.PaymentConfig, ConfigureManager.SystemFields, flavors, smsNum)
                            : service.InitChainBasicData(item, ConfigureManager.TemplateConfig, ConfigureManager.WildcardConfig, ConfigureManager.PaymentConfig, ConfigureManager.SystemFields, flavors, smsNum);
                        LoggerHelper.Info($"企业初始化{item.CompCode}:{result.status} {result.msg}");
                    }
                    catch (Exception ex)
                    {
                        LoggerHelper.Error($"企业初始化失败-{item.CompCode}", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Error("企业初始化列表读取失败", ex);
            }
            finally
            {
                Interlocked.Exchange(ref _running, 0);
            }
        }
    }
}
