namespace Luck.Garvetra.Core
{
    /// <summary>MemCard.State: 0 normal, 1 locked (MemLock), 9 not activated (set by registration, refused by consumption).</summary>
    public static class MemberState
    {
        public const int Normal = 0;
        public const int Lock = 1;
        public const int NotActivated = 9;
        public const int NoActive = 9;
    }
}
