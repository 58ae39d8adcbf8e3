namespace Luck.Garvetra.Application
{
    /// <summary>AuthType of the company's WeChat authorisation, compared as an int: 1 delegated, using the platform's templates.</summary>
    public static class AuthAppType
    {
        public const int 连锁 = 1;
    }
}
