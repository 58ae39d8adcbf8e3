namespace Luck.Common.Utility
{
    /// <summary>The DES encryption of SecureHelper under the name the login callers use.</summary>
    public static class DESHelper
    {
        public static string Encrypt(string text, string key)
        {
            return SecureHelper.Encrypt(text, key);
        }
    }
}
