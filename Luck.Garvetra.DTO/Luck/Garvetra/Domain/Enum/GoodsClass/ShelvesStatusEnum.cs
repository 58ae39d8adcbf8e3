namespace Luck.Garvetra.Domain.Enum.GoodsClass
{
    /// <summary>
    /// 商品类别自动上下架状态：0未设置 1自动下架 2自动上架
    /// </summary>
    public enum ShelvesStatusEnum
    {
        未设置 = 0
    }
}
