namespace Luck.Garvetra.Core
{
    /// <summary>EditionType of a goods lookup: 0 the normal edition.</summary>
    public static class EditionTypeEnum
    {
        public const int NormalEdition = 0;
    }
}
