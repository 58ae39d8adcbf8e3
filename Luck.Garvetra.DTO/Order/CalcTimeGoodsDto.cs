/*
 * Holds a goods ID and two long values as input for a timed-goods calculation.
 */
namespace Luck.Garvetra.DTO.Order
{
    /// <summary>
    /// 计算计时商品Dto
    /// </summary>
    public class CalcTimeGoodsDto
    {
        
        public string GoodsID { get; set; }
        
        public long ST { get; set; }
        
        public long ET { get; set; }
    }
}
