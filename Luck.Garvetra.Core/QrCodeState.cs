namespace Luck.Garvetra.Core
{
    /// <summary>State of a login QR code in the cache: 0 not scanned, 1 scanned, 2 confirmed.</summary>
    public enum QrCodeState
    {
        NotScan = 0,
        Scan = 1,
        Confrim = 2
    }
}
