namespace Luck.Garvetra.Domain.Entities
{
    public partial class GoodsInfo
    {
        /// <summary>GoodsType of a goods row: 1 goods, 2 service (项目), 3 timed, 4 count, 5 combo.</summary>
        public enum GoodsTypeEnum
        {
            商品 = 1,
            项目 = 2,
            计时 = 3,
            计次 = 4,
            套餐 = 5
        }
    }
}
