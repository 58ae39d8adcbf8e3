namespace Luck.Garvetra.Core
{
    /// <summary>State of a login QR code in the cache: 0 not scanned, 1 scanned, 2 confirmed.</summary>
    public static class QrCodeState
    {
        public const int NotScan = 0;
        public const int Scan = 1;
        public const int Confrim = 2;
    }
}
