namespace Luck.Garvetra.Application
{
    /// <summary>
    /// State of a self-service SMS top-up's temporary order: 1 waiting for payment, 3 closed.
    /// </summary>
    public enum SysCusRechargeDepositState
    {
        进行中 = 1,
        已过期 = 3
    }
}
