/*
 * Flattens one store's record into a single object: contact and address, SMS and email settings,
 * agent and customer service assignment, version, skin and status, payment keys, database
 * connection strings and WeChat authorization details. Every member is an auto-property with no
 * logic, so unset numbers read 0 and unset strings null.
 */
namespace Luck.Server.DTO
{
    public class CompInfo
    {
        public int ID { get; set; }
        public string CompCode { get; set; }
        public string CompName { get; set; }
        public string CompProvince { get; set; }
        public string CompCity { get; set; }
        public string CompArea { get; set; }
        public string CompAddress { get; set; }
        public string CompTel { get; set; }
        public string LinkName { get; set; }
        public string LinkMobile { get; set; }
        public int UserNum { get; set; }
        public int SmsState { get; set; }
        public string SmsEvent { get; set; }
        public string SmsAd { get; set; }
        public string SmsMMS { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// CreateTime and ExpiryAt are long numbers, not DateTime, so comparing them is only
        /// meaningful when both use the same timestamp unit.
        /// </summary>
        public long CreateTime { get; set; }
        public long ExpiryAt { get; set; }
        public int KefuID { get; set; }
        public string KefuName { get; set; }
        /// <summary>
        /// 代理商账号
        /// </summary>
        public string AgentAccount { get; set; }
        /// <summary>
        /// DBServerID places the store by number while ServerName and the DbInfo strings below
        /// carry placement as text; nothing here keeps them in step.
        /// </summary>
        public int DBServerID { get; set; }
        /// <summary>
        /// State and CompStatus are independent integers, and the type does not derive one from the
        /// other.
        /// </summary>
        public int State { get; set; }
        /// <summary>
        /// 定制店铺
        /// </summary>
        public int CustomSkin { get; set; }
        /// <summary>
        /// 版本类型:0 新版小程序，1旧版小程序
        /// </summary>
        public int VersionType { get; set; }
        /// <summary>
        /// 店铺接口Key
        /// </summary>
        public string InterfaceKey { get; set; }
        /// <summary>
        /// 行业
        /// </summary>
        public int ComIndustry { get; set; }
        /// <summary>
        /// 系统来源
        /// </summary>
        public int SystemType { get; set; }
        /// <summary>
        /// V9无感支付开关
        /// 0
        /// 1
        /// </summary>
        public int IsEnableQuickPayment { get; set; }
        /// <summary>
        /// MerchantCode and SignKey sit beside the quick-payment switches and are plain strings
        /// with no format check.
        /// </summary>
        public string MerchantCode { get; set; }
        public string SignKey { get; set; }
        /// <summary>
        /// 最后登录时间
        /// </summary>
        public string LastLoginTime { get; set; }
        /// <summary>
        /// 是否为瑞云盘后台(0 默认不是 1是)
        /// </summary>
        public int M1Type { get; set; }
        /// <summary>
        /// 店铺状态 0正常 1锁定(弃用) 2过期 3服务到期  4未完成初始化 5物理删除 6待试用 7正在升级(弃用)
        /// </summary>
        public int CompStatus { get; set; }
        /// <summary>
        /// 是否可发送邮件
        /// </summary>
        public int EmailState { get; set; }
        /// <summary>
        /// 渠道标记
        /// </summary>
        public string AgentTag { get; set; }
        /// <summary>
        /// 版本名称
        /// </summary>
        public string VersionName { get; set; }
        /// <summary>
        /// 版本Logo
        /// </summary>
        public string VersionLogo { get; set; }
        /// <summary>
        /// 皮肤
        /// </summary>
        public string Skin { get; set; }
        /// <summary>
        /// 店铺数据服务器名称
        /// </summary>
        public string ServerName { get; set; }
        /// <summary>
        /// 店铺外网连接
        /// </summary>
        public string DbInfoOutside { get; set; }
        /// <summary>
        /// 店铺只读库(外网)
        /// </summary>
        public string ReadDbInfoOutside { get; set; }
        /// <summary>
        /// 店铺只读库日志(外网)
        /// </summary>
        public string LogDbInfoOutside { get; set; }
        /// <summary>
        /// Connection strings come in matching sets: main, read, log and read-log each have an
        /// inside DbInfo form and a DbInfoOutside form, eight strings in all.
        /// </summary>
        public string ReadLogDbInfoOutside { get; set; }
        public string DbInfo { get; set; }
        public string ReadDbInfo { get; set; }
        public string LogDbInfo { get; set; }
        public string ReadLogDbInfo { get; set; }
        public int DbState { get; set; }
        /// <summary>
        /// 授权者AppID
        /// </summary>
        public string AuthorizerAppID { get; set; }
        /// <summary>
        /// 授权者公众原始ID
        /// </summary>
        public string OriginalAppID { get; set; }
        public string QRCode { get; set; }
        /// <summary>
        /// 店铺名称
        /// </summary>
        public string NickName { get; set; }
        public string ServiceType { get; set; }
        public string VerifyType { get; set; }
        public string PrincipalName { get; set; }
        public string Alias { get; set; }
        public int AuthType { get; set; }
        public int AuthPlat { get; set; }
        /// <summary>
        /// ShopNum reads 0 both when it is zero and when it was never set, so a caller cannot tell
        /// the two apart.
        /// </summary>
        public int ShopNum { get; set; }
        public int IsShangMiCashier { get; set; }
        public int IsAlreadyLogin { get; set; }
        public int CompType { get; set; }
        /// <summary>
        /// IsTest, IsCustomized and the other Is-prefixed members are int rather than bool, so
        /// values other than 0 and 1 can appear and readers must handle them.
        /// </summary>
        public int IsTest { get; set; }

        public int IsCustomized { get; set; }
        /// <summary>
        /// 拉卡拉V9无感支付开关
        /// 0  关闭
        /// 1  打开
        /// </summary>
        public int IsEnablelakalaPayment { get; set; }
        public int CreateUid { get; set; }
        public int IsFullDataForMember { get; set; }
        public int IsShowAD { get; set; }
        public string MerchantManageID { get; set; }
        /// <summary>
        /// 申请上架时间
        /// </summary>
        public long ToOfficialTime { get; set; }
        /// <summary>
        /// 初始化店铺完成时间
        /// </summary>
        public long InitchainTime { get; set; }
        /// <summary>
        /// 摸金宝标记
        /// 0 默认
        /// 1 代表是摸金宝
        /// </summary>
        public int IsWelrelixOil { get; set; }
        /// <summary>
        /// CompSysType is separate from SystemType and CompType; the type keeps no link between
        /// them.
        /// </summary>
        public int CompSysType { get; set; }
    }
}
