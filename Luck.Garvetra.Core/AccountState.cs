namespace Luck.Garvetra.Core
{
    /// <summary>Operator (tbl master) State: 0 normal, 1 locked; a state above 1 is refused at login.</summary>
    public static class AccountState
    {
        public const int Lock = 1;
    }
}
