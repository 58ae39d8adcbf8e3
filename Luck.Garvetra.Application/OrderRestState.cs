namespace Luck.Garvetra.Application
{
    /// <summary>
    /// IsResting of a sales order that holds a room or table: 3 ordered, 4 table opened.
    /// </summary>
    public enum OrderRestState
    {
        已下单 = 3,
        已开台 = 4
    }
}
