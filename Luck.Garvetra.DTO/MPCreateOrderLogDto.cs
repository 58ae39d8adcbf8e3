/*
 * Carries one order-creation entry: the caller's AppID and OpenID plus one goods item with its
 * specification, price and count.
 */
namespace Luck.Garvetra.DTO
{
    //创建订单DTO
    public class MPCreateOrderLogDto
    {
        public string AppID { get; set; }
        public string OpenID { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }
        public decimal Price { get; set; }
        public string SpecsID { get; set; }
        public int GoodsNumber { get; set; }
    }
}
