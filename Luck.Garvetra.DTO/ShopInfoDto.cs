namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 连锁店
    /// </summary>
    public class ShopInfoDto
    {
        /// <summary>
        /// 商店标识
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 商店名称
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// 店铺所属省
        /// </summary>
        public string ShopProvince { get; set; }
        /// <summary>
        /// 店铺所属市
        /// </summary>
        public string ShopCity { get; set; }
        /// <summary>
        /// 店铺所属区
        /// </summary>
        public string ShopArea { get; set; }
        /// <summary>
        /// 详细地址
        /// </summary>
        public string Address { get; set; }
        ///<summary>
        // 经度
        ///</summary>
        public decimal Lng { get; set; }
        ///<summary>
        //纬度
        ///</summary>
        public decimal Lat { get; set; }
        ///<summary>
        // 联系人
        ///</summary>
        public string LinkMan { get; set; }
        ///<summary>
        // 联系电话
        ///</summary>
        public string LinkMobile { get; set; }
        /// <summary>
        /// Int with no description; it defaults to 0. PayTerminalID below treats null, empty or "0"
        /// as WeChat pay turned off, and PaySignKey holds that payment key, so keep it out of
        /// output that is not meant to carry it.
        /// </summary>
        public int MessageNumber { get; set; }
        ///<summary>
        // 备注
        ///</summary>
        public string Remark { get; set; }
        /// <summary>
        /// 是否为总店 1-是 0否
        /// </summary>
        public int IsMasterShop { get; set; }
        ///<summary>
        // 商户门头照
        ///</summary>
        public string DoorPhoto { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 微信支付使用 空或者0为不开启微信支付
        /// </summary>
        public string PayTerminalID { get; set; }
        /// <summary>
        /// 微信支付密钥
        /// </summary>
        public string PaySignKey { get; set; }
        ///<summary>
        // EquipmentID
        ///</summary>
        public string EquipmentID { get; set; }
        /// <summary>
        /// 营业执照名称
        /// </summary>
        public string BusinessLicenseName { get; set; }
        /// <summary>
        /// 接单语音播报(0不是,1是)
        /// </summary>
        public int IsVoiceReminder { get; set; }
    }
}
