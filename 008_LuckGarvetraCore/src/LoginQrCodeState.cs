namespace Luck.Garvetra.Core
{
    /// <summary>State of a manage-center login QR code: 0 none, 1 scanned, 2 confirmed, 3 cancelled.</summary>
    public static class LoginQrCodeState
    {
        public const int None = 0;
        public const int Scan = 1;
        public const int Confirm = 2;
        public const int Cancel = 3;
    }
}
