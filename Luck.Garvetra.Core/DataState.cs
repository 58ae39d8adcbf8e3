namespace Luck.Garvetra.Core
{
    /// <summary>An oil goods State: 0 disabled (taken as gone), 1 enabled.</summary>
    public enum DataState
    {
        DELETE = 0,
        NORMAL = 1
    }
}
