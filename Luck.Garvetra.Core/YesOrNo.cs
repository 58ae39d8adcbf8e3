namespace Luck.Garvetra.Core
{
    /// <summary>The 1/0 flags stored in the tables (IsReg, IsDelete...).</summary>
    public enum YesOrNo
    {
        No = 0,
        Yes = 1
    }
}
