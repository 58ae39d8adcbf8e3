namespace Luck.Garvetra.Data.Enums
{
    /// <summary>
    /// Goods type of an order line under the names the WeChat message details use: product, service
    /// item, time item and count card as GoodsTypeEnum numbers them; an item chosen from a count card
    /// its own number.
    /// </summary>
    public enum GoodTypeEnum
    {
        产品 = 1,
        项目 = 2,
        时间项目 = 3,
        次卡 = 4,
        次卡选择项目 = 6
    }
}
