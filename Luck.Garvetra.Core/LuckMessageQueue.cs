/*
 * Loads a message-queue strategy once per application domain, at type initialization, from a
 * plug-in assembly in the web application's bin directory, and keeps it in a static field.
 */
using System;
using System.IO;
using Luck.Garvetra.Core;
using System.Web;
namespace Luck.Garvetra.Core
{
    public class LuckMessageQueue
    {
        static IMessageQueueStrategy _messageQueueStrategy;

        /// <summary>
        /// An exception thrown here surfaces as a TypeInitializationException, and the type stays
        /// unusable for the rest of the application domain.
        /// </summary>
        static LuckMessageQueue()
        {
            Load();
        }

        /// <summary>
        /// Takes the first bin file named Luck.Garvetra.MessageQueueStrategy.{name}.dll and creates
        /// type Luck.Garvetra.MessageQueueStrategy.{name}.MessageQueueStrategy from the assembly of
        /// the same name. Any failure becomes a single exception.
        /// </summary>
        static void Load()
        {
            try
            {
                // Directory.GetFiles gives no guaranteed order, so with several matching files the
                // chosen one is not fixed. With none, fileNames[0] throws into the catch.
                string[] fileNames = Directory.GetFiles(HttpRuntime.BinDirectory, "Luck.Garvetra.MessageQueueStrategy.*.dll", SearchOption.TopDirectoryOnly);
                // For bin/Luck.Garvetra.MessageQueueStrategy.Foo.dll the name part is Foo, giving
                // type Luck.Garvetra.MessageQueueStrategy.Foo.MessageQueueStrategy in assembly
                // Luck.Garvetra.MessageQueueStrategy.Foo. Type.GetType ignores case and returns
                // null instead of throwing, which then makes CreateInstance throw.
                _messageQueueStrategy = (IMessageQueueStrategy)Activator.CreateInstance(Type.GetType("Luck.Garvetra.MessageQueueStrategy." + fileNames[0].Substring((fileNames[0].IndexOf("MessageQueueStrategy.") + "MessageQueueStrategy.".Length)).Replace(".dll", "") + ".MessageQueueStrategy, " + "Luck.Garvetra.MessageQueueStrategy." + fileNames[0].Substring((fileNames[0].IndexOf("MessageQueueStrategy.") + "MessageQueueStrategy.".Length)).Replace(".dll", ""), false, true));
            }
            catch
            {
                throw new Exception("创建\"消息队列策略对象\"失败，可能存在的原因：未将\"消息队列策略对象\"添加到bin目录中；将多个\"消息队列策略对象\"添加到bin目录中；\"消息队列策略对象\"文件名不符合\"Luck.Garvetra.MessageQueueStrategy.{策略名称}.dll\"格式");
            }
        }
    }
}
