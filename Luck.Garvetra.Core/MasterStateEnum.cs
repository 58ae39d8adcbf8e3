namespace Luck.Garvetra.Core
{
    /// <summary>An operator's State: a new account stands at 0; above 1 it is locked (refused at login).</summary>
    public enum MasterStateEnum
    {
        Normal = 0
    }
}
