namespace Luck.Common.Utility
{
    /// <summary>The spelling code of a name (the first letters of its pinyin), as StringUtil.GetChineseSpell gives it.</summary>
    public static class PinYinHelper
    {
        public static string GetSpellCode(string text)
        {
            return StringUtil.GetChineseSpell(text);
        }
    }
}
