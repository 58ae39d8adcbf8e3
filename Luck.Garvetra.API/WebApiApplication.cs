/*
 * Starts the Web API application. It configures log4net from Configs/log4net.config, initializes
 * localization and configuration, starts ChainInitWorker, registers Swagger and Web API, raises
 * the thread-pool minimum and turns off Entity Framework's database initializer for
 * GarvetraDbContext. Each OPTIONS request is answered at once, before Web API routing.
 */
using System;
using System.Web;
using System.Web.Http;
using Luck.Garvetra.Domain;
using log4net.Config;
using System.IO;
using System.Data.Entity;
using Luck.Common.Log4Net;
using Luck.Garvetra.Core;
using System.Threading;
using Luck.Common.Extensions;

namespace Luck.Garvetra.API
{
    public class WebApiApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {

            XmlConfigurator.Configure(new FileInfo(AppDomain.CurrentDomain.BaseDirectory + "\\Configs\\log4net.config"));

            //语言设置
            I18n.Init();
            //系统参数设置 for webgarden reload on configchange
            ConfigureManager.Init();
            Luck.Garvetra.WindowsService.ChainInitWorker.Start();
            // Web API registration runs after I18n and ConfigureManager are initialised.
            // API 说明文档 swagger/docs/v1
            SwaggerConfig.Register();
            GlobalConfiguration.Configure(WebApiConfig.Register);
            //多线程连接池设置（处理最大多线程连接过多导致主动拒绝现象）
            ThreadPool.SetMinThreads(Environment.ProcessorCount * 50, 100);
            Database.SetInitializer<GarvetraDbContext>(null);
        }

        protected void Application_BeginRequest(object sender, EventArgs e)
        {
            if (HttpContext.Current.Request.HttpMethod == "OPTIONS")
            {
                //nginx允许跨域
                Response.Headers.Add("Access-Control-Max-Age", "172800");
                Response.StatusCode = 200;
                Response.SubStatusCode = 200;
                // Response.End stops the pipeline here, so these requests never reach controllers.
                // The max-age value is 172800 seconds, which is 48 hours.
                Response.End();
            }
        }
    }
}
