namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// Label layout header; its field rows are in TagPrintDetail, which holds the same TicketType.
    /// </summary>
    public class TagPrint: GarvetraCreateEntityBase
    {
        /// <summary>
        ///标签宽度(厘米)
        /// </summary>
        public int TicketWidth { get; set; }

        /// <summary>
        ///标签高度(厘米)
        /// </summary>
        public int TicketHeigth { get; set; } 
        /// <summary>
        ///  门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 标签类型 1商品 2商品调价 3会员 4订单
        /// </summary>
        public int TicketType { get; set; }
    }
}
