namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Which deposits a call handles: 1 the deposits settled with a bill (ChangeType 0 in
    /// GetAdvanceChargeLogs; a deposit given back in RegressionDeposit takes this as its status, refunded).
    /// </summary>
    public enum DepositType
    {
        SettlementDeposit = 1
    }
}
