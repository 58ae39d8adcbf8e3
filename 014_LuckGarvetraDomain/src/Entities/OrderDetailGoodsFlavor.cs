namespace Luck.Garvetra.Domain.Entities
{
    public class OrderDetailGoodsFlavor : GarvetraCreateEntityBase
    {
        public string GoodsFlavorJson { get; set; }
        public string GoodsID { get; set; }
        public string OrderDetailID { get; set; }
        public string OrderID { get; set; }
    }
}
