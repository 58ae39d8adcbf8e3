namespace Luck.Garvetra.Application
{
    /// <summary>msgnotify of a member-money reply: the order type the client syncs (908 a withdrawal, as 909 is a transfer).</summary>
    public enum SyncBlinkMessage
    {
        MemberWithdrawal = 908
    }
}
