namespace Luck.Garvetra.Domain.Entities
{
    public class MpConsumePrintLog : GarvetraCreateEntityBase
    {
        public string OrderID { get; set; }
        public string OrderOperatorID { get; set; }
        public int PrintState { get; set; }
        public string ShopID { get; set; }
    }
}
