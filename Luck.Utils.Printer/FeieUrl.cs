using Luck.Garvetra.Core;


namespace Luck.Utils.Printer
{
    /// <summary>
    /// URL
    /// </summary>
    public class FeieUrl
    {
        /// <summary>
        /// 域名
        /// </summary>
        public const string domain = "http://api.feieyun.cn";
        /// <summary>
        /// 批量添加打印机
        /// </summary>
        public const string AddPrinterURL = "http://api.feieyun.cn/Api/Open/";
        /// <summary>
        /// 推送语音
        /// </summary>
        public const string PushVoiceURL = "http://api.feieyun.cn/Api/Open/";
        /// <summary>
        /// 推送打印内容
        /// </summary>
        public const string PushContentURL = "http://api.feieyun.cn/Api/Open/";

        /// <summary>
        /// 飞蛾开放平台用户
        /// </summary>
        public static string USER = Configs.AppSettingsValue("FEUser", "");
        /// <summary>
        /// 飞蛾开放平台UKEY
        /// </summary>
        public static string UKEY = Configs.AppSettingsValue("FEUKey", "");
    }
}
