namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Order type a merchant code's use is counted under: 11 a top-up.
    /// </summary>
    public enum MerchantCodeTypeEnum
    {
        储值充值 = 11
    }
}
