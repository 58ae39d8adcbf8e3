namespace Luck.Garvetra.Application
{
    /// <summary>
    /// OrderType of an order or a payment under the names the services use: 22 a restaurant order
    /// (OrderTypeEnum.Restaurant), 15 a reservation's payment.
    /// </summary>
    public enum OrderType
    {
        点餐单 = 22,
        ReservationOrder = 15
    }
}
