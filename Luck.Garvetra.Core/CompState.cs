namespace Luck.Garvetra.Core
{
    /// <summary>
    /// tbl_complist.CompState (read as EmailState): a company disabled or under maintenance is refused at login
    /// (1 and 2: nothing in the code fixes them), 96 is a company whose data was transferred away.
    /// </summary>
    public enum CompStateEnum
    {
        Normal = 0,
        Disabled = 1,
        Maintain = 2,
        Transferred = 96
    }

    /// <summary>tbl_complist.CompState under the name the company lookup reads it by.</summary>
    public static class CompState
    {
        public const int Transferred = (int)CompStateEnum.Transferred;
    }
}
