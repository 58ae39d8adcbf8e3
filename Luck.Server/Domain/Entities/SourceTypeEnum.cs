namespace Luck.Server.Domain.Entities
{
    /// <summary>
    /// 订单来源
    /// </summary>
    public enum SourceTypeEnum
    {
        /// <summary>
        /// OrderSource on JJK_OrderLogInfo holds these values as int; it defaults to 0, which
        /// matches no member.
        /// </summary>
        APP = 1,
        POS = 2,
        HD = 3,
        CASHER = 4,
        PC = 5,
        /// <summary>
        /// Only this copy of the enum has value 6; the BraneTia copy stops at 5.
        /// </summary>
        QyWechat = 6,
    }
}
