namespace Luck.Utils.Printer
{
    /// <summary>
    /// Goods type of a restaurant order line (the GoodsType numbers 1 to 5 that the plain
    /// restaurant ticket prints).
    /// </summary>
    public enum eOrderGoodsType
    {
        普通商品 = 1,
        折扣商品 = 2,
        团购 = 3,
        加减点以及菜品 = 4,
        套餐 = 5
    }
}
