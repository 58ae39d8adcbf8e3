namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Status of a reservation order: 0 waiting to be accepted, 1 to be confirmed, 2 waiting for service, 5 cancelled by the member, 6 cancelled by the shop.
    /// </summary>
    public enum ReservationOrderStatusEnum
    {
        待受理 = 0,
        待确认 = 1,
        待服务 = 2,
        用户已取消 = 5,
        商家已取消 = 6
    }
}
