namespace Luck.Garvetra.Core
{
    /// <summary>DbState of a company (tbl_v8_database.IsDelete): 0 in service.</summary>
    public static class DbStateEnum
    {
        public const int Normal = 0;
    }
}
