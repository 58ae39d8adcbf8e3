/*
 * Five names are 0 and two are 1, so turning a number back into text can give any of them.
 */
namespace Luck.Garvetra.Data.Enums
{
    /// <summary>The IsDelete column: 0 standing, 1 deleted.</summary>
    public enum IsDeleteEnum
    {
        No = 0,
        NotDelete = 0,
        NotDeleted = 0,
        Normal = 0,
        avaliable = 0,
        Delete = 1,
        Deleted = 1
    }
}
