namespace Luck.Common.Extensions
{
    /// <summary>
    /// A value as text, or the default text when there is no value.
    /// </summary>
    public static class ObjectStringExtension
    {
        public static string ToStrOrDefault(this object obj, string defaultValue = "")
        {
            return obj == null ? defaultValue : obj.ToString();
        }
    }
}
