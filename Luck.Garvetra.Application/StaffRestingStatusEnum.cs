namespace Luck.Garvetra.Application
{
    /// <summary>
    /// IsResting of an order that counts for commission: 1 settled.
    /// </summary>
    public enum StaffRestingStatusEnum
    {
        Yes = 1
    }
}
