namespace Luck.Garvetra.Application
{
    /// <summary>
    /// State of a member card (tbl_member_card): 0 normal, 1 locked (MemLock), 9 not yet activated
    /// (a card whose level has a sale price is saved with 9 until it is paid, and unlocking a card
    /// in 9 recomputes its validity: MemCardService.SaveMemCardInfo and MemCardService.MemUnLock).
    /// </summary>
    public enum MemberState
    {
        Normal = 0,
        Lock = 1,
        NoActive = 9,
        NotActivated = 9
    }
}
