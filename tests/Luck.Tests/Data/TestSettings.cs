using System.Configuration;
using System.Reflection;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace Luck.Tests.Data
{
    /// <summary>
    /// Keeps the tests' App.config the configuration of the whole run. Under Mono, the first use
    /// of System.Web (HttpRuntime, HttpUtility) puts the web configuration in place of the
    /// application's, and outside a web host that holds machine.config alone; a first read after
    /// WebRequest.DefaultWebProxy was set finds nothing either, and two threads reading a section
    /// first at once can miss it (hence the tests run one at a time). So, as the test assembly
    /// loads, the settings are read, System.Web takes its turn, and the application's
    /// configuration is put back.
    /// </summary>
    internal static class TestSettings
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Load()
        {
            ConfigurationManager.GetSection("appSettings");
            var field = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
            object appConfig = field?.GetValue(null);
            System.Web.HttpRuntime.AppDomainAppPath?.ToString();
            if (appConfig != null)
                field.SetValue(null, appConfig);
        }
    }
}
