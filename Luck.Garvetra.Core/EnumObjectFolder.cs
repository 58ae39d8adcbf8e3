namespace Luck.Garvetra.Core
{
    /// <summary>The type that ObjectStorageStrategy.GetFolderUrl files an upload under.</summary>
    public enum EnumObjectFolder
    {
        GoodsImage = 1,
        MemPhoto = 2,
        Other = 3,
        Qrcode = 3,
        MpImage = 5,
        SelfRechargeQrCode = 6
    }
}
