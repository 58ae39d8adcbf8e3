namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 小程序扫脑提交入参
    /// </summary>
    public class SelfPayInputDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 付款码ID
        /// </summary>
        public string UserID { get; set; }
        /// <summary>
        /// 请求类型(QR_CODE_TYPE) 1小票收款 2：自主收款模式 3：在线点餐支付 4：请点击左侧菜单“支付
        /// </summary>
        public int QRCodeType { get; set; }
        /// <summary>
        /// 小票收款时是否开启上方卡券
        /// </summary>
        public int IsOpenTicket { get; set; }
        /// <summary>
        /// 自主设备前端选择设备类型
        /// </summary>
        public int EquipmentType { get; set; }
        /// <summary>
        /// 自主收款模式设备属于本店还是他店1：本店，2：他店
        /// </summary>
        public int IsOwnEqu { get; set; }
        /// <summary>
        /// 本店设备ID
        /// </summary>
        public string EquipmentID { get; set; }
        /// <summary>
        /// 他店设备ID
        /// </summary>
        public string BroadcastEquipmentID { get; set; }
        /// <summary>
        /// 他店付款码ID
        /// </summary>
        public string OtherUserID { get; set; }
        /// <summary>
        /// 加油模式（1、电子枪2、关联油枪）
        /// </summary>
        public int RefuelingMode { get; set; }
        /// <summary>
        /// 是否关联油枪0：无1：关联油枪
        /// </summary>
        public int IsRelationOilGun { get; set; }
        /// <summary>
        /// 关联油枪ID，多个用，隔开
        /// </summary>
        public string RelationOilGunIDs { get; set; }
    }
    /// <summary>
    /// 自助收款查询出参
    /// </summary>
    public class SelfPayOutputDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 付款码ID
        /// </summary>
        public string UserID { get; set; }
        /// <summary>
        /// 付款码名称
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 请求类型(QR_CODE_TYPE)：1小票收款，2：自主收款模式 3：在线点餐支付  4：请点击左侧菜单“支付”
        /// </summary>
        public int QRCodeType { get; set; }
        /// <summary>
        /// 小票收款时是否开启上方卡券
        /// </summary>
        public int IsOpenTicket { get; set; }
        /// <summary>
        /// 自主收款模式设备属于本店还是他店1：本店，2：他店
        /// </summary>
        public int IsOwnEqu { get; set; }
        /// <summary>
        /// 他店付款码ID
        /// </summary>
        public string OtherUserID { get; set; }
        /// <summary>
        /// 他店付款码名称
        /// </summary>
        public string OtherUserName { get; set; }
    }
}
