namespace Luck.Garvetra.Application
{
    /// <summary>IsPermanent of a value-added service grant: 0 the company's, with an expiry; 1 the company's, permanent; 2 one shop's, permanent; 3 one shop's, with an expiry.</summary>
    public enum PermanentType
    {
        CompNoPermanentAll = 0,
        CompPermanent = 1,
        ShopPermanent = 2,
        ShopNoPermanentAll = 3
    }
}
