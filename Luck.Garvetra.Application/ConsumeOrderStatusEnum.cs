namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Status of a mall or restaurant order (OrderStatusEnum): 1 paid (waiting to be sent), 8 to write off.
    /// </summary>
    public enum ConsumeOrderStatusEnum
    {
        OrderPayAlreadyPaid = 1,
        TobeDelivery = 1,
        TobeWriteOff = 8
    }
}
