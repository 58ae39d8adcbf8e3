namespace Luck.Garvetra.Core
{
    /// <summary>The GetFolderUrl type under the name the staff QR codes use: kept with the company's other files.</summary>
    public enum LuckOSSType : byte
    {
        Mch = 3
    }
}
