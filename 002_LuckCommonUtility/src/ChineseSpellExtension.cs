namespace Luck.Common.Utility
{
    public static class ChineseSpellExtension
    {
        /// <summary>StringUtil.GetChineseSpell as an extension: the first letters of the text's pinyin.</summary>
        public static string GetChineseSpell(this string text)
        {
            return StringUtil.GetChineseSpell(text);
        }
    }
}
