namespace Luck.Common.Utility
{
    public static class TypeHelper
    {
        /// <summary>The number in the text, or defaultValue when it holds none (null, blank, "12a").</summary>
        public static int StringToInt(string str, int defaultValue = 0)
        {
            int value;
            return int.TryParse(str, out value) ? value : defaultValue;
        }
    }
}
