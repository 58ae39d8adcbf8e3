namespace Luck.Garvetra.Core
{
    /// <summary>DbState of a company (tbl_v8_database.IsDelete): 0 in service; anything else is answered with 000004.</summary>
    public static class CompDbState
    {
        public const int Normal = 0;
    }
}
