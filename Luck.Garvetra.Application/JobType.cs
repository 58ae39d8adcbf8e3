using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>ManType of an inventory order's detail written by hand at the goods import: a purchase (BillTypeEnum's StockIn).</summary>
    public enum JobType
    {
        Manual = BillTypeEnum.StockIn
    }
}
