namespace Luck.Garvetra.Core
{
    /// <summary>A room RoomStatus: -1 offline, 0 free, 1 in use, 2 to be cleaned, 3 under repair, 4 being cleaned, 5 full.</summary>
    public enum RoomStatus
    {
        下线中 = -1,
        空闲 = 0,
        占用 = 1,
        待清理 = 2,
        维修中 = 3,
        清理中 = 4,
        客满 = 5
    }
}
