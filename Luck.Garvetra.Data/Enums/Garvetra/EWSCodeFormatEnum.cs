namespace Luck.Garvetra.Data.Enums.Garvetra
{
    /// <summary>
    /// 自编码格式
    /// 0固定码
    /// 1金额码
    /// 2重量码
    /// </summary>
    public enum EWSCodeFormatEnum
    {
        /// <summary>
        /// 固定码
        /// </summary>
        ECFFixedCode,

        /// <summary>
        /// 金额码
        /// </summary>
        ECFAmountCode,

        /// <summary>
        /// 重量码
        /// </summary>
        ECFWeightCode
    }
}
