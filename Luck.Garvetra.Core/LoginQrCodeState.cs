namespace Luck.Garvetra.Core
{
    /// <summary>State of a manage-center login QR code: 0 none, 1 scanned, 2 confirmed, 3 cancelled.</summary>
    public enum LoginQrCodeState
    {
        None = 0,
        Scan = 1,
        Confirm = 2,
        Cancel = 3
    }
}
