/*
 * Holds two totals, amount and fee, both as strings.
 */
namespace Luck.Garvetra.DTO
{
    public class PaymentTransactionRecordSumDto
    {
        public string TotalAmmount { get; set; }
        public string TotalPayFee { get; set; }
    }
}
