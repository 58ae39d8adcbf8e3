namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Unit of an item commission: 1 per count.
    /// </summary>
    public enum ProjectUnitEnum
    {
        Count = 1
    }
}
