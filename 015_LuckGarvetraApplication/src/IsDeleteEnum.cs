namespace Luck.Garvetra.Application
{
    /// <summary>IsDelete of a row: 0 in use, 1 deleted (and a 1/0 switch as the card piece reads it).</summary>
    public enum IsDeleteEnum
    {
        NotDelete = 0,
        NotDeleted = 0,
        No = 0,
        Normal = 0,
        avaliable = 0,
        Deleted = 1,
        Delete = 1
    }
}
