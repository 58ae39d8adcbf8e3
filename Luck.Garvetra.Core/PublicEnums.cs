namespace Luck.Garvetra.Core
{
    /// <summary>The 1/0 switches the print templates carry (IsPrivite...).</summary>
    public static class PublicEnums
    {
        public enum CommonEnum
        {
            是 = 1
        }
    }
}
