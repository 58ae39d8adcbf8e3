namespace Luck.Garvetra.Application
{
    /// <summary>GoodsType of a goods row: 1 ordinary, 2 service (reservation items), 3 timed, 4 count, 5 combo.</summary>
    public enum EnumGoodsType
    {
        Ordinary = 1,
        Service = 2,
        Reservation = 2,
        Timing = 3,
        Time = 3,
        Count = 4,
        Combo = 5
    }
}
