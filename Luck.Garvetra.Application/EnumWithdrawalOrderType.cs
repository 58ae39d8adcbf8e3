namespace Luck.Garvetra.Application
{
    /// <summary>
    /// OrderType of tbl_withdrawal_order (0 paid from the balance, 1 withdrawn; WithdrawalOrderService
    /// writes 1), compared with the int column as it stands, hence constants.
    /// </summary>
    public static class EnumWithdrawalOrderType
    {
        public const int Balance = 0;
        public const int Withdraw = 1;
    }
}
