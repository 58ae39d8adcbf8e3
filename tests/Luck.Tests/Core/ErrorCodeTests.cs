using System;
using Luck.Garvetra.Core;
using Xunit;

namespace Luck.Tests.Core
{
    public class ErrorCodeTests
    {
        [Fact]
        public void ResultsCarryTheShippedTextOfTheirCode()
        {
            // the application path a web host gives, where I18n looks for Lan\ (the settings are
            // read first: they come from the tests' App.config, not from a web host's Web.config)
            Assert.NotNull(System.Configuration.ConfigurationManager.AppSettings["TokenSecret"]);
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/");
            try
            {
                I18n.Init();
            }
            finally
            {
                AppDomain.CurrentDomain.SetData(".appPath", null);
            }

            Assert.Equal("操作成功", new ToResultJson(1, "000000").msg);
            Assert.Equal("账号或密码错误", new ToResultJson(0, "100003").msg);
            Assert.Equal("撤单密码错误", new ToResultJson(0, "300018").msg);
            Assert.Equal("会员余额不足", I18n.E("300008"));
            // an unknown code stands for itself, as does an untranslated text
            Assert.Equal("123456", I18n.E("123456"));
            Assert.Equal("全局参数设置", I18n.T("全局参数设置"));
        }
    }
}
