namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// One line of a room order, giving the item name and the room price.
    /// </summary>
    public class RoomOrderDetailOutputDto
    {
        /// <summary>
        /// Id主键
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// 房间价格
        /// </summary>
        public decimal Price { get; set; }
    }
}
