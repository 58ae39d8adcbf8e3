namespace Luck.Garvetra.Application
{
    /// <summary>IsDelete of a row: 0 in use.</summary>
    public enum DataFlagEnum
    {
        Normal = 0
    }
}
