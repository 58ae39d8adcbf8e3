namespace Luck.Garvetra.Core
{
    /// <summary>Table names the SQL builders write to.</summary>
    public static class GarvetraConst
    {
        public const string TABLE_tbl_marketing_game_memnum = "tbl_marketing_game_memnum";
    }
}
