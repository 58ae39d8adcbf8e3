using System.ComponentModel.DataAnnotations;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 门店信息
    /// </summary>	
    public class ShopInfo : GarvetraEntityBase
    {
        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { set; get; }
        /// <summary>
        /// 门店所在省份
        /// </summary>
        public string ShopProvince { set; get; }
        /// <summary>
        /// 门店所在市
        /// </summary>
        public string ShopCity { set; get; }
        /// <summary>
        /// 门店所在区
        /// </summary>
        public string ShopArea { set; get; }
        /// <summary>
        /// 门店地址
        /// </summary>
        public string Address { set; get; }
        /// <summary>
        /// 门店经度
        /// </summary>
        public decimal Lng { set; get; }
        /// <summary>
        /// 门店纬度
        /// </summary>
        public decimal Lat { set; get; }
        /// <summary>
        /// 门店联系人名称
        /// </summary>
        public string LinkMan { set; get; }
        /// <summary>
        /// 门店联系人号码
        /// </summary>
        public string LinkMobile { set; get; }
        /// <summary>
        /// 短信余量
        /// </summary>
        public int MessageNumber { set; get; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { set; get; }
        /// <summary>
        /// 是否是总店|是否是管理端的主门店
        /// </summary>
        public int IsMasterShop { set; get; }
        /// <summary>
        /// 门头照片
        /// </summary>
        public string DoorPhoto { set; get; }
        /// <summary>
        /// 可用劵码客户端数量
        /// </summary>
        public int OperatorNum { set; get; }
        /// <summary>
        /// 有效期
        /// </summary>
        public long ExpirationTime { set; get; }
        /// <summary>
        /// 门店状态0|1正常2已停用|3冻结|4暂停营业
        /// </summary>
        public int State { set; get; }
        /// <summary>
        /// 收银终端号
        /// </summary>
        public string PayTerminalID { get; set; }
        /// <summary>
        /// 威富通支付密钥
        /// </summary>
        public string PaySignKey { get; set; }
        /// <summary>
        /// 门店哦商户号
        /// </summary>
        public string PayMerchantCode { get; set; }
        /// <summary>
        /// 二维码地址
        /// </summary>
        public string Qrcode { get; set; }
        /// <summary>
        /// 微信Appid
        /// </summary>
        public string WeChatAppID { get; set; }
        /// <summary>
        /// 小票打印机设备号
        /// </summary>
        public string EquipmentID { set; get; }
        /// <summary>
        /// 短信签名
        /// </summary>
        public string SmsSign { get; set; }
        /// <summary>
        /// 营业执照全称
        /// </summary>
        public string BusinessLicenseName { get; set; }
        /// <summary>
        /// 是否开启语音提醒|0|否|1是
        /// </summary>
        public int IsVoiceReminder { get; set; }
        /// <summary>
        /// 最近一次登录管理端时间
        /// </summary>
        public long LastLoginTime { get; set; }
    }
}
