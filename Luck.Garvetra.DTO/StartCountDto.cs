/*
 * One opening gift item: id, goods code and a decimal quantity.
 */
namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 开卡赠送
    /// </summary>
    public class StartCountDto
    {
        public string Id { get; set; }
        public string GoodsCode { get; set; }
        public decimal Qty { get; set; }
    }
}
