using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>StaffType of a staff commission log: the goods-consumption commission (ComissionModel.GoodsConsume).</summary>
    public enum StaffWorkType
    {
        商品提成 = (int)ComissionModel.GoodsConsume
    }
}
