namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Pay types a pending online order is written with (the payment gateway's pay_type codes).
    /// </summary>
    public static class AppConsts
    {
        public const string PayType_WeChat = "010";
    }
}
