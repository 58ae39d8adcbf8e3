namespace Luck.Garvetra.Data.Enums.Server
{
    /// <summary>
    /// Names repeat the card URL name type strings, so keep them spelled as they are. RESERVATION
    /// and APPOINTMENT carry the same label in their comments but remain distinct members and
    /// values.
    /// </summary>
    public enum Card_UrlNameType
    {
        /// <summary>
        /// 立即点餐，或立即进入xx系统
        /// </summary>
        URL_NAME_TYPE_TAKE_AWAY,
        /// <summary>
        /// 立即预约，或预约xx
        /// </summary>
        URL_NAME_TYPE_RESERVATION,
        /// <summary>
        /// 立即查看，或点击xx
        /// </summary>
        URL_NAME_TYPE_USE_IMMEDIATELY,
        /// <summary>
        /// 立即预约，或预约xx
        /// </summary>
        URL_NAME_TYPE_APPOINTMENT,
        /// <summary>
        /// 立即查看，或兑换xx
        /// </summary>
        URL_NAME_TYPE_EXCHANGE,
        /// <summary>
        /// 车辆信息
        /// </summary>
        URL_NAME_TYPE_VEHICLE_INFORMATION,
    }
}
