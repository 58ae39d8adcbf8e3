namespace Luck.Garvetra.Application
{
    /// <summary>
    /// IsVerifyMobileForRegister of the settings: 0 no mobile check.
    /// </summary>
    public enum IsVerifyMobile
    {
        NotSupported = 0
    }
}
