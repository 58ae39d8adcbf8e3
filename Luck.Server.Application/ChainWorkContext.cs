using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.DTO;
using Luck.Server.DTO;
using Luck.Server.Domain;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;

namespace Luck.Server.Application
{
    /// <summary>
    /// 店铺信息
    /// </summary>
    public class ChainWorkContext
    {
        /// <summary>
        /// 是否Ajax请求
        /// </summary>
        public bool IsHttpAjax;

        /// <summary>
        /// 请求地址
        /// </summary>
        public string Url;

        /// <summary>
        /// 来源地址
        /// </summary>
        public string UrlReferrer;

        /// <summary>
        /// 客户端IP
        /// </summary>
        public string IP;

        /// <summary>
        /// 会话Id
        /// </summary>
        public string SID;

        /// <summary>
        /// 登录来源
        /// </summary>
        public LoginSource Source;

        /// <summary>
        /// 客户端类型
        /// </summary>
        public ClientTypeEnum ClientType;

        /// <summary>
        /// 用户Id
        /// </summary>
        public string UID;

        /// <summary>
        /// 用户编号
        /// </summary>
        public string UserCode;

        /// <summary>
        /// 用户名称
        /// </summary>
        public string UserName;

        /// <summary>
        /// 在线用户
        /// </summary>
        public OnlineUser User;

        /// <summary>
        /// 角色Id
        /// </summary>
        public string RoleID;

        /// <summary>
        /// 角色权限
        /// </summary>
        public string RolePermissions;

        /// <summary>
        /// 总店Id
        /// </summary>
        public string MShopID;

        /// <summary>
        /// 店铺Id
        /// </summary>
        public string ShopID;

        /// <summary>
        /// 店铺名称
        /// </summary>
        public string ShopName;

        /// <summary>
        /// 公司Id
        /// </summary>
        public int CompID;

        /// <summary>
        /// 公司编号
        /// </summary>
        public string CompCode;

        /// <summary>
        /// 公司名称
        /// </summary>
        public string CompName;

        /// <summary>
        /// 公司用户数
        /// </summary>
        public int CompUserNum;

        /// <summary>
        /// 系统类型
        /// </summary>
        public int SystemType;

        /// <summary>
        /// 数据库服务器Id
        /// </summary>
        public int DBServerID;

        /// <summary>
        /// 写库连接字符串
        /// </summary>
        public string ConnectString;

        /// <summary>
        /// 读库连接字符串
        /// </summary>
        public string ReadConnectString;

        /// <summary>
        /// 日志写库连接字符串
        /// </summary>
        public string LogConnectString;

        /// <summary>
        /// 日志读库连接字符串
        /// </summary>
        public string ReadLogConnectString;

        /// <summary>
        /// 店铺版本（标准版，企业版） （仓库同步过来的）
        /// </summary>
        public int VersionType { set; get; }

        /// <summary>
        /// 实行状态（正式，演示）（仓库同步过来的）
        /// </summary>
        public int State { set; get; }

        /// <summary>
        /// 使用永久版更新时间
        /// </summary>
        public long ExpiryAt { set; get; }

        /// <summary>
        /// 代理key
        /// </summary>
        public string AgentTag { set; get; }

        /// <summary>
        /// 是否门店选项
        /// </summary>
        public int IsStoreManagement { set; get; }

        /// <summary>
        /// 客户端自定义信息
        /// </summary>
        public int CustomSkin { set; get; }

        /// <summary>
        /// 数据库的状态（0.正常,1.数据库爆满,2.软件到期,3.资源被冻结）
        /// </summary>
        public int DbState { set; get; }

        /// <summary>
        /// 短信接口状态0:关闭1:开启
        /// </summary>
        public int SmsState;

        /// <summary>
        /// 短信授权key
        /// </summary>
        public string SmsEvent { set; get; }

        /// <summary>
        /// 短信模板说为：广告短信提示0:关闭1:开启
        /// </summary>
        public string SmsAd { set; get; }
        /// <summary>
        /// 代理人账号
        /// </summary>
        public string AgentAccount { set; get; }

        /// <summary>
        /// JWT令牌
        /// </summary>
        public JWTToken JwtToken { set; get; }

        /// <summary>
        /// Id
        /// </summary>
        public string AuthorizerAppID { set; get; }
        /// <summary>
        /// 小程序Id
        /// </summary>
        public string MiniProgramAppID { set; get; }

        /// <summary>
        ///微信公众号原始Id
        /// </summary>
        public string OriginalAppID { set; get; }
        /// <summary>
        /// 授权方二维码
        /// </summary>
        public string QRCode { set; get; }

        /// <summary>
        /// 昵称
        /// </summary>
        public string NickName { set; get; }

        /// <summary>
        /// 服务类型
        /// </summary>
        public string ServiceType { set; get; }

        /// <summary>
        /// 微信认证类型
        /// </summary>
        public string VerifyType { set; get; }

        /// <summary>
        /// 授权方式（1 小程序,2微信公众号,3小程序+微信公众号）
        /// </summary>
        public int AuthType { set; get; }

        /// <summary>
        /// 微信授权域名
        /// </summary>
        public string WeChatDomain { set; get; }

        /// <summary>
        /// 服务器地址域名:下面CDN拼接地方有使用
        /// </summary>
        public string HostPortUrl { set; get; }

        /// <summary>
        /// 服务器模块菜单
        /// 门店存在在缓存内,连锁门店模块菜单放在webapi站点缓存中
        /// </summary>
        private string _SoftModuleJson;
        /// <summary>
        /// Menu JSON for this shop, fetched from the soft-module cache on first read and then kept
        /// on this instance for the rest of its life. The lookup key is CompCode, CompID, AgentTag,
        /// SystemType, VersionType and ShopID, so all six must be set before the first read; if any
        /// changes later, the stored value is not refreshed.
        /// </summary>
        public string SoftModuleJson
        {
            get
            {
                // Null and empty are both treated as not loaded. If the cache returns an empty
                // string, every read goes back to the service again instead of keeping that
                // result.
                if (string.IsNullOrEmpty(_SoftModuleJson))
                {
                    // A new service object is created on each load; only the returned string is
                    // kept on this context.
                    _SoftModuleJson = new SoftModuleService().GetSoftModuleJsonCacheByCompInfo(this.CompCode, this.CompID, this.AgentTag, this.SystemType, this.VersionType, this.ShopID);
                }
                return _SoftModuleJson;
            }
            // The setter is private, so outside code cannot put a value here; only the lazy load
            // in the getter fills it.
            private set
            {
                _SoftModuleJson = value;
            }
        }
        /// <summary>
        /// 使用关键模式版本使用
        /// </summary>
        private string _ValueService;
        /// <summary>
        /// Value-service setting for the company, loaded from the company cache by CompID on first
        /// read and kept afterwards. CompID must be set before the first read, because a change to
        /// CompID later does not reload it.
        /// </summary>
        public string ValueService
        {
            get
            {
                // As with the menu, an empty result is not kept, so each read retries the cache
                // until a non-empty value comes back.
                if (string.IsNullOrEmpty(_ValueService))
                {
                    _ValueService = new CompService().GetCompValueServiceByCache(this.CompID);
                }
                return _ValueService;
            }
            private set
            {
                _ValueService = value;
            }
        }

        /// <summary>
        /// 公司类型（1:商超连锁 2:百货餐饮 3:酒吧KTV 4:维修 5:服装 6:文印 7:茶行业 8:鞋服 9:单机手机2000 10:餐饮手机连锁 11:团购外卖预定 12:商超手机连锁 13:智能自助点菜）
        /// </summary>
        public int CompType { set; get; }

        /// <summary>
        /// 是否演示商户(0 否 1 是) 
        /// </summary>
        public int IsTest { set; get; }

        /// <summary>
        /// 是否启用拉卡拉相关支付方式
        /// </summary>
        public int IsEnablelakalaPayment { get; set; }

        /// <summary>
        /// 公司系统类型
        /// </summary>
        public int CompSysType { set; get; }

        /// <summary>
        /// 系统CDN服务器
        /// </summary> 
        public string ThemeCDN = "";

        /// <summary>
        /// 登录CDN皮肤目录
        /// </summary>
        public string CodeSkin = "";

        /// <summary>
        /// 域名前缀:登录后往加入域名
        /// </summary>
        public string Domain = "";

        /// <summary>
        /// 图片服务器：仿真环境是有图片服务器，生产关闭图片服务器
        /// </summary>
        public string ImageDomain = Configs.AppSettingsValue("ImageDomain", "");

        /// <summary>
        /// 当前商户的状态
        /// </summary>

        public byte? CompState = 0;

        /// <summary>
        /// 客服通服务信息
        /// </summary>
        public string KefuName = "";
    }
}
