namespace Luck.Garvetra.Core
{
    /// <summary>EditionType of a goods lookup: 0 the normal edition.</summary>
    public enum EditionTypeEnum
    {
        NormalEdition = 0
    }
}
