namespace Luck.Garvetra.Application
{
    /// <summary>IsDelete of a row: 0 in use.</summary>
    public enum IsDeleteType
    {
        未删除 = 0
    }
}
