namespace Luck.Garvetra.Core
{
    /// <summary>tbl_complist.CompState (read as EmailState): 96 is a company whose data was transferred away, refused at login.</summary>
    public static class CompState
    {
        public const int Transferred = 96;
    }
}
