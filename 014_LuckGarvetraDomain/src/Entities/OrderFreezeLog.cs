namespace Luck.Garvetra.Domain.Entities
{
    public class OrderFreezeLog : GarvetraRevokeEntityBase
    {
        public string TodoId { get; set; }
    }
}
