namespace Luck.Common
{
    /// <summary>IsDelete of a row: 1 deleted.</summary>
    public enum IsDelStatus
    {
        已删除 = 1
    }
}
