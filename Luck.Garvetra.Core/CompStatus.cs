namespace Luck.Garvetra.Core
{
    /// <summary>tbl_complist.CompStatus: 1 initialised and usable, 0 not yet initialised (refused at login).</summary>
    public static class CompStatus
    {
        public const int Enable = 1;
        public const int Disbale = 0;
    }
}
