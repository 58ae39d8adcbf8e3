/*
 * Loads an OAuth2 strategy once, at type initialization, from a plug-in assembly in the bin
 * directory and holds it in a static field. A failure leaves the type unusable for the application
 * domain.
 */
using System;
using System.IO;
using Luck.Garvetra.Core;
using System.Web;
namespace Luck.Garvetra.Core
{
    public class LuckOAuth2
    {
        static IOAuth2Strategy _oAuth2Strategy;

        static LuckOAuth2()
        {
            Load();
        }

        /// <summary>
        /// Same lookup as the message queue: the first Luck.Garvetra.OAuth2Strategy.{name}.dll in
        /// bin supplies type ...{name}.OAuth2Strategy. Any failure is rethrown as one general
        /// exception.
        /// </summary>
        static void Load()
        {
            try
            {
                string[] fileNames = Directory.GetFiles(HttpRuntime.BinDirectory, "Luck.Garvetra.OAuth2Strategy.*.dll", SearchOption.TopDirectoryOnly);
                // For bin/Luck.Garvetra.OAuth2Strategy.Foo.dll the name part is Foo. Type.GetType
                // ignores case and returns null when the type is missing, so CreateInstance throws
                // into the catch.
                _oAuth2Strategy = (IOAuth2Strategy)Activator.CreateInstance(Type.GetType("Luck.Garvetra.OAuth2Strategy." + fileNames[0].Substring((fileNames[0].IndexOf("OAuth2Strategy.") + "OAuth2Strategy.".Length)).Replace(".dll", "") + ".OAuth2Strategy, " + "Luck.Garvetra.OAuth2Strategy." + fileNames[0].Substring((fileNames[0].IndexOf("OAuth2Strategy.") + "OAuth2Strategy.".Length)).Replace(".dll", ""), false, true));
            }
            catch
            {
                throw new Exception("创建\"OAuth2策略对象\"失败，可能存在的原因：未将\"OAuth2策略对象\"添加到bin目录中；将多个\"OAuth2策略对象\"添加到bin目录中；\"OAuth2策略对象\"文件名不符合\"Luck.Garvetra.OAuth2Strategy.{策略名称}.dll\"格式");
            }
        }
    }
}
