// Kept in the DTO assembly: only GoodsClassDto uses it, and a Luck.Garvetra.Domain.Enum namespace
// inside the domain assembly would hide System.Enum from its own code.
namespace Luck.Garvetra.Domain.Enum.GoodsClass
{
    /// <summary>
    /// 商品类别是否上架
    /// </summary>
    public enum IsShelfEnum
    {
        是 = 1
    }
}
