namespace Luck.Common.Utility
{
    public static class ChineseSpellExtension
    {
        /// <summary>The first letters of the text's pinyin as an extension (PinYinHelper's, which hold under any culture, where StringUtil.GetChineseSpell needs a pinyin-ordered one).</summary>
        public static string GetChineseSpell(this string text)
        {
            return PinYinHelper.GetSpellCode(text);
        }
    }
}
