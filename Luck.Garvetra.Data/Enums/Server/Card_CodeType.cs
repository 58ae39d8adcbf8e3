namespace Luck.Garvetra.Data.Enums.Server
{
    /// <summary>
    /// Names repeat the code type strings of the card interface, so keep their spelling. Values are
    /// implicit, starting at CODE_TYPE_TEXT = 0, so insert new members only at the end.
    /// </summary>
    public enum Card_CodeType
    {
        /// <summary>
        /// 文本
        /// </summary>
        CODE_TYPE_TEXT,

        /// <summary>
        /// 一维码条形码
        /// </summary>
        CODE_TYPE_BARCODE ,

        /// <summary>
        /// 二维码QRcode
        /// </summary>
        CODE_TYPE_QRCODE ,

        /// <summary>
        /// 仅显示二维码
        /// </summary>
        CODE_TYPE_ONLY_QRCODE ,

        /// <summary>
        /// 仅显示条形码
        /// </summary>
        CODE_TYPE_ONLY_BARCODE ,

        /// <summary>
        /// 不显示任何码型
        /// </summary>
        CODE_TYPE_NONE 
    }
}
