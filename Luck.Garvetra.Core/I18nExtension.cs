namespace Luck.Garvetra.Core
{
    public static class I18nExtension
    {
        /// <summary>The text in the given language, as I18n.T: "会员管理".T().</summary>
        public static string T(this string key, string lan = "zh_CN")
        {
            return I18n.T(key, lan);
        }
    }
}
