namespace Luck.Garvetra.Core
{
    /// <summary>
    /// The Role an enterprise WeChat caller sends: -1 sees everything (all shops), 0 the users who
    /// added a contact, 1 the one who added it.
    /// </summary>
    public enum EnumEmployeeRole
    {
        Admin = -1,
        Member = 0,
        Adder = 1
    }
}
