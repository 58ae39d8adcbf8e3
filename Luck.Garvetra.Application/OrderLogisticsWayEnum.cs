namespace Luck.Garvetra.Application
{
    /// <summary>
    /// LogisticsWay of an order: 1 taken away by the buyer, 3 at the cloud POS.
    /// </summary>
    public enum OrderLogisticsWayEnum
    {
        SelfMention = 1,
        CloudPOS = 3
    }
}
