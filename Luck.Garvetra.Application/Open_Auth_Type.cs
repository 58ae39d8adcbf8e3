namespace Luck.Garvetra.Application
{
    /// <summary>AuthType of the company's WeChat authorisation: 1 delegated, using the platform's templates.</summary>
    public enum Open_Auth_Type
    {
        Self = 1
    }
}
