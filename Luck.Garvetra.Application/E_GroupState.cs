namespace Luck.Garvetra.Application
{
    /// <summary>GroupState of a group-buying group (tbl_mp_groupbuying_grouplog): 0 still gathering, 1 formed.</summary>
    public enum E_GroupState
    {
        UnFinished = 0,
        Finished = 1
    }
}
