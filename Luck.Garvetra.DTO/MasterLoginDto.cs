/*
 * Request and response shapes for staff login and the screens around it. MasterLoginInputDto
 * carries the credentials and client device details sent to log in. MasterLoginOutputDto returns
 * company, shop, staff, payment, token, skin and contact fields. The QR code DTOs carry a login QR
 * state and a token-keyed update of it. The Kefu input and output pair carries the contact fields
 * that MasterLoginOutputDto repeats, and PersonalCenterOutputDto returns the staff member's daily
 * totals and profile. None of these types has validation attributes, so every check falls to the
 * code that reads them.
 */
using System;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Carries a company name, a contact name and mobile, an admin password and a verification code
    /// together, all as unvalidated strings.
    /// </summary>
    public class CompAdminPwdDto
    {
        public string CompName { get; set; }
        public string LinkName { get; set; }
        public string LinkMobile { get; set; }
        public string AdminPwd { get; set; }
        public string VerificationCode { get; set; }
    }

    /// <summary>
    /// A staff record used around login that mixes the account fields of MasterDto with per-account
    /// switches, and holds Password alongside UserAccount and State.
    /// </summary>
    public class MasterLoginDto
    {
        public string Id { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string UserAccount { get; set; }
        public string Mobile { get; set; }
        public int State { get; set; }
        public string RoleId { get; set; }
        public string ShopID { get; set; }
        /// <summary>
        /// IsSMS, IsVoice and IsProgram are int switches, not bool, so a serializer writes them as
        /// numbers.
        /// </summary>
        public int IsSMS { get; set; }
        public int IsVoice { get; set; }
        /// <summary>
        /// 是否开启小程序
        /// </summary>
        public int IsProgram { get; set; }
        /// <summary>
        /// MShopID has a same-named string in MasterLoginOutputDto, so it can be copied across
        /// without conversion.
        /// </summary>
        public string MShopID { get; set; }
        public int IsMShop { get; set; }
    }

    /// <summary>
    /// Pairs a company code and skin name with the same SysArgumentsDto type that
    /// MasterLoginOutputDto also carries.
    /// </summary>
    public class CashUserDto
    {
        public string CompCode { get; set; }
        public string Skin { get; set; }
        // 系统参数
        public SysArgumentsDto SysArguments { get; set; }
    }

    /// <summary>
    /// Everything a client sends to log in: the company and staff account with password, where the
    /// request came from, the client device and system details, and the scan-login fields DeviceSN
    /// and IsScanLogin.
    /// </summary>
    public class MasterLoginInputDto
    {
        /// <summary>
        /// APIVersionNumber is set to 0 explicitly, which is also the int default, so a request
        /// body that omits it is read as version 0.
        /// </summary>
        public MasterLoginInputDto() {
            APIVersionNumber = 0;
        }

        /// <summary>
        /// 跳码
        /// </summary>
        public string WxServiceCode { get; set; }
        /// <summary>
        /// 公司账号
        /// </summary>
        public string CompCode { get; set; }
        /// <summary>
        /// 用户账号
        /// </summary>
        public string MasterAccount { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// 登录来源（0 PC 1 APP 2 WEB 3 微信跳转） 
        /// </summary>
        public int LoginSource { get; set; }
        /// <summary>
        /// 授权标记 格式:App/网关编码/门店编码/员工编码
        /// </summary>
        public string AgentTag { get; set; }
        /// <summary>
        /// 企业微信跳转，用于扫码授权  填企业微信应用userid
        /// </summary>
        public string QyUserid { get; set; }

        /// <summary>
        /// 企业微信跳转，用于扫码授权 填当前企业微信的企业id
        /// </summary>
        public string QyCropid { get; set; }
        /// <summary>
        /// API Version Number
        /// </summary>
        public int APIVersionNumber { get; set; }
        // 系统版本号
        public string VersionNumber { get; set; }
        /// <summary>
        /// 手机品牌
        /// </summary>
        public string Brand { get; set; }
        /// <summary>
        /// 手机型号
        /// </summary>
        public string ModelNumber { get; set; }
        /// <summary>
        /// 系统版本
        /// </summary>
        public string SystemVersion { get; set; }
        /// <summary>
        /// 系统终端类型 ： 0 = 未知 ， 1 = Android_Phone , 2 = Android_Tablet ,  11 = IOS_Phone , 12 = IOS_Tablet , 21 = WeChat , 22 = QiYeWeChat , 31 = PC_Browser 
        /// </summary>
        public int LoginClientType { get; set; }
        /// <summary>
        /// 系统终端型号
        /// </summary>
        public string LoginClient { get; set; }
        /// <summary>
        /// 扫码登录时扫【公司端-切换设备】的二维码才传入设备号：填硬件号
        /// </summary>
        public string DeviceSN { get; set; }
        /// <summary>
        /// 1为扫码登录
        /// </summary>
        public int IsScanLogin { get; set; }
        public string ClientSN { get; set; }
        
    }


    /// <summary>
    /// Reports a login QR code's scan state together with the company code and staff account it
    /// belongs to.
    /// </summary>
    public class LoginQrCodeDto
    {
        // 0=未扫描，1=已扫描，2扫描系确认
        public int State { get; set; }
        public string CompCode { get; set; }
        public string MasterAccount { get; set; }
    }

    /// <summary>
    /// Changes a login QR code's State by Token, with two more strings, CustomerNum and ShopNum,
    /// sent alongside.
    /// </summary>
    public class EditLoginQrCodeStateDto
    {
        public string Token { get; set; }
        public int State { get; set; }
        public string CustomerNum { get; set; }
        public string ShopNum { get; set; }
    }

    /// <summary>
    /// Has exactly the fields of LoginQrCodeDto (State, CompCode and MasterAccount) but is a
    /// separate type, so the two cannot be used in place of each other in code.
    /// </summary>
    public class KefuInputDto
    {
        public int State { get; set; }
        public string CompCode { get; set; }
        public string MasterAccount { get; set; }
    }

    /// <summary>
    /// Every field here reappears with the same name and type in MasterLoginOutputDto, so values
    /// map one to one between the two.
    /// </summary>
    public class KefuOutputDto
    {
        public string ImageServerPath { get; set; }
        public string HotLine { get; set; }
        public string CustomerQQ { get; set; }
        public string HeadImage { get; set; }
        public string WechatNumber { get; set; }
        public string WechatQRCode { get; set; }
        public string CustomerNickName { get; set; }
        public string RemindMsg { get; set; }
        public int IsOpenCustomerRemind { get; set; }
    }


    /// <summary>
    /// The login result, grouped as company, shop, staff and permissions, payment settings, tokens,
    /// SMS settings, system arguments, display and version details, and the contact fields of
    /// KefuOutputDto, followed by feature switches.
    /// </summary>
    public class MasterLoginOutputDto
    {
        public int CompID { get; set; }
        public string CompCode { get; set; }
        public string CompName { get; set; }
        public string LinkName { get; set; }
        public string LinkMobile { get; set; }
        public int VersionType { get; set; }


        public string ShopID { get; set; }
        public string ShopName { get; set; }
        public string ShopMobile { get; set; }


        public string MasterID { get; set; }
        public string MasterAccount { get; set; }
        /// <summary>
        /// hq:shopno
        /// </summary>
        public string MShopID { get; set; }
        public string MasterName { get; set; }
        public string RoleId { get; set; }
        public string PermissionJson { get; set; }
        public string Mobile { get; set; }

        public string MerchantCode { get; set; }
        public string FenQiNum { get; set; }
        public string TerminalID { get; set; }
        public string PayChannelType { get; set; }
        public int IsEnableQuickPayment { get; set; }
        public string SignKey { get; set; }
        public int M1Type { get; set; }

        public string Token { get; set; }
        public string TokenPc { get; set; }
        public string Images { get; set; }

        public int SmsState { get; set; }
        public string SmsSign { get; set; }

//      系统参数
        public SysArgumentsDto SysArguments { get; set; }

        public string ImageServerPath { get; set; }

        public int BillSearchMonthLimit { get; set; }
        public int HavePwd { get; set; }
        public int CustomSkin { get; set; }
        public int IsQuickPay { get; set; }
        public string VersionName { get; set; }
        public string VersionLogo { get; set; }
        public string Skin { get; set; }
        public int ExpireDays { get; set; }
        public int Type { get; set; }
        /// <summary>
        /// PassDate is a DateTime while CreateTime further down is a long, so the two dates on this
        /// type must be read and compared differently.
        /// </summary>
        public DateTime PassDate { get; set; }
        public string AgentAccount { get; set; }
        public int IsShangMiCashier { get; set; }
        public string QyWechatOpenid { get; set; }
        public long CreateTime { get; set; }
        public int isEnableOnlineRechargeSms { get; set; }
        public string OnlineRechargeSmsUrl { get; set; }

        public string Ticketid { get; set; }

        public int IsEnableCountCombo { get; set; }

        public string AgentTag { get; set; }

        public string SoftModuleJson { get; set; }
        public string WelrelixAppBackGround { get; set; }

        /// <summary>
        /// These eight fields match KefuOutputDto name for name and type for type, so values move
        /// between them without conversion.
        /// </summary>
        public string HotLine { get; set; }
        public string CustomerQQ { get; set; }
        public string HeadImage { get; set; }
        public string WechatNumber { get; set; }
        public string WechatQRCode { get; set; }
        public string CustomerNickName { get; set; }
        public string RemindMsg { get; set; }
        public int IsOpenCustomerRemind { get; set; }
        public string SysTemUrl { get; set; }
        /// <summary>
        /// 门店快捷栏目权限
        /// </summary>

        public int PemissionType { get; set; }
        public string LeftMenu { get; set; }

        public string SID { get; set; }

        public int IsOpenAccountSecurity { get; set; }

        public int IsShowNextTimeBtn { get; set; }

        /// <summary>
        /// 运营商 总站点logo_长
        /// </summary>
        public string LomoTopLogo { get; set; }
        /// <summary>
        /// 登录页logo_方
        /// </summary>
        public string LoginTopLogo { get; set; }

        /// <summary>
        /// 公司类型：1是连锁公司, 0 是单店公司
        /// </summary>
        public int CompType { get; set; }

        /// <summary>
        /// 是否开启云播报
        /// </summary>
        public int IsVoiceReminder { get; set; }

        /// <summary>
        /// 是否开启云超市
        /// </summary>
        public int IsOpenWelrelixMall { get; set; }

        /// <summary>
        /// 云超市域名
        /// </summary>
        public string WelrelixMallUrl { get; set; }

        /// <summary>
        /// 是否开启惊喜拼团活动（1.是   0.否）
        /// </summary>
        public int IsGroupBuyingAdvert { get; set; }
    }

    /// <summary>
    /// Daily totals for the personal center: new members as an int, sales and recharge as decimals,
    /// then the staff member's profile strings.
    /// </summary>
    public class PersonalCenterOutputDto
    {
        // 今日新增
        public int NewMembersToday { get; set; }
        // 今日消费
        public decimal SalesToday { get; set; }
        // 今日充值
        public decimal RechargeCountToday { get; set; }
        //用户账号
        public string MasterAccount { get; set; }
        //姓名
        public string MasterName { get; set; }
        //角色权限
        public string RoleName { get; set; }
        //手机号
        public string Mobile { get; set; }
        //住址
        public string Address { get; set; }
        /// <summary>
        /// HotLine and CustomerQQ match the same-named fields of KefuOutputDto; QrCode is a plain
        /// string.
        /// </summary>
        public string HotLine { get; set; }
        public string CustomerQQ { get; set; }
        public string QrCode { get; set; }
    }
}
