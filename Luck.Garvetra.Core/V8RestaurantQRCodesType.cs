namespace Luck.Garvetra.Core
{
    /// <summary>How a room gets its order QR code: 1 a new random code, 2 binding a code the user has.</summary>
    public enum V8RestaurantQRCodesType
    {
        Order = 1,
        Bind = 2
    }
}
