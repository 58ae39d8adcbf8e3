namespace Luck.Garvetra.Core
{
    /// <summary>
    /// Separators the services split their field lists on.
    /// </summary>
    public static class Constants
    {
        public const char COMMA = ',';
    }
}
