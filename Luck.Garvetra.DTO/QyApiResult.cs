using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Security.Cryptography;
using Luck.Garvetra.DTO;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 企业微信返回码
    /// </summary>
    public class BaseQyApiResult
    {
        /// <summary>
        /// 返回码
        /// </summary>
        public int errcode { get; set; }

        /// <summary>
        /// 对返回码的文本描述内容
        /// </summary>
        public string errmsg { get; set; }
    }

    /// <summary>
    /// 获取企业微信token
    /// </summary>
    public class AccessTokenResult: BaseQyApiResult {
        /// <summary>
        /// token
        /// </summary>
        public string access_token { get; set; }

        /// <summary>
        /// 凭证有效时间，单位：秒
        /// </summary>
        public int expires_in { get; set; }
    }

    /// <summary>
    /// 小程序登录会话
    /// </summary>
    public class Jscode2sessionResult: BaseQyApiResult
    {
        /// <summary>
        /// 企业ID
        /// </summary>
        public string corpid { get; set; }

        /// <summary>
        /// 企业内唯一标识
        /// </summary>
        public string userid { get; set; }

        /// <summary>
        /// 会话密钥
        /// </summary>
        public string session_key { get; set; }
    }

    /// <summary>
    /// 校验企业微信回调地址 入参
    /// </summary>
    public class SuiteTicketGetParamDto : SuiteTicketPostParamDto
    {
        /// <summary>
        /// 是 加密的字符串
        /// </summary>
        public string echostr { get; set; }
    }
    /// <summary>
    /// 企业微信回调地址 入参
    /// </summary>
    public class SuiteTicketPostParamDto
    {
        /// <summary>
        /// 是 签名，用于验证平台发出的ticket和login_code的合法性
        /// </summary>
        public string msg_signature { get; set; }

        /// <summary>
        /// 是 时间戳
        /// </summary>
        public string timestamp { get; set; }

        /// <summary>
        /// 是 随机数，由服务提供商填写
        /// </summary>
        public string nonce { get; set; }
    }

    /// <summary>
    /// 获取第三方应用凭证 入参
    /// </summary>
    public class GetSuiteTokenRequestDto
    {
        /// <summary>
        /// 是 第三方应用suiteid
        /// </summary>
        public string suite_id { get; set; }

        /// <summary>
        /// 是 第三方应用secret
        /// </summary>
        public string suite_secret { get; set; }

        /// <summary>
        /// 是 企业微信推送给第三方应用的凭证，使用suite_ticket解密方法获得 
        /// </summary>
        public string suite_ticket { get; set; }
    }

    /// <summary>
    /// 获取第三方应用凭证 出参
    /// </summary>
    public class SuiteAccessTokenResult : BaseQyApiResult
    {
        /// <summary>
        /// 否 第三方应用access_token，最长为512字节
        /// </summary>
        public string suite_access_token { get; set; }

        /// <summary>
        /// 否 有效期，单位：秒，固定值7200
        /// </summary>
    public int expires_in { get; set; }


    }

    /// <summary>
    /// 获取预授权码 出参
    /// </summary>
    public class GetPreAuthCodeResult : BaseQyApiResult
    {
        /// <summary>
        /// 否 预授权码，最长为512字节
        /// </summary>
        public string pre_auth_code { get; set; }

        /// <summary>
        /// 否 有效期，单位：秒，固定为600秒
        /// </summary>
        public int expires_in { get; set; }

    }
    /// <summary>
    /// 设置授权配置详情
    /// </summary>
    public class SetSessionInfoDto
    {
        /// <summary>
        /// The fields are named in lower case so the serialised JSON keys match the session info
        /// request body.
        /// </summary>
        public string pre_auth_code { get; set; }
        /// <summary>
        /// The class is named after the JSON key it is serialised under.
        /// </summary>
        public session_info session_info { get; set; }
    }
    /// <summary>
    /// Type names match the JSON keys, so renaming them does not break serialisation, but renaming
    /// the properties does.
    /// </summary>
    public class session_info
    {
        /// <summary>
        /// 待授权的应用id
        /// </summary>
        public string[] appid { get; set; }
        /// <summary>
        /// 授权类型：0 正式授权， 1 测试授权。 默认值为0。注意，请确保应用在正式发布后的授权类型为“正式授权”
        /// </summary>
        public int auth_type { get; set; }
    }

    /// <summary>
    /// Request body carrying only the temporary auth code, named after its JSON key.
    /// </summary>
    public class auth_codeRequest {
        /// <summary>
        /// 授权方（即企业）对第三方应用授权的临时票据，最长为512字节
        /// </summary>
        public string auth_code { get; set; }
    }

    /// <summary>
    /// 获取企业永久code
    /// </summary>
    public class AuthCodeInfoDto
    {
        /// <summary>
        /// 授权企业的永久授权码，最长为512字节
        /// </summary>
        public string permanent_code { get; set; }
        /// <summary>
        /// 授权方企业微信id
        /// </summary>
        public string corpid { get; set; }
        /// <summary>
        /// 提供商的secret对应的凭证
        /// </summary>
        public string suite_access_token { get; set; }
    }

    /// <summary>
    /// Kept pair of corp id and permanent code, used later to fetch that corp's access token.
    /// </summary>
    public class AuthPermanentInfoDto
    {
        /// <summary>
        /// 授权方企业微信ID
        /// </summary>
        public string auth_corpid { get; set; }
        /// <summary>
        /// 企业永久授权码，获取企业授权的access_token时使用
        /// </summary>
        public string permanent_code { get; set; }
    }

    /// <summary>
    /// 获取企业永久授权码
    /// </summary>
    public class GetPreanentAuthCodeResult:BaseQyApiResult
    {
        /// <summary>
        /// 授权方（企业）access_token
        /// </summary>
        public string access_token { get; set; }

        /// <summary>
        /// 授权方（企业）access_token有效期，单位：秒
        /// </summary>
        public int expires_in { get; set; }

        /// <summary>
        /// 授权企业的永久授权码，最长为512字节
        /// </summary>
        public string permanent_code { get; set; }


        /// <summary>
        /// 授权方企业信息
        /// </summary>
        public auth_corp_info auth_corp_info {get;set;}

        /// <summary>
        /// 授权信息
        /// </summary>
        public auth_info auth_info { get; set; }
    }
    /// <summary>
    /// 授权方企业信息
    /// </summary>
    public class auth_corp_info
    {
        /// <summary>
        /// 授权方企业微信id
        /// </summary>
        public string corpid { get; set; }

        /// <summary>
        /// 授权方企业名称
        /// </summary>
        public string corp_name { get; set; }

        /// <summary>
        /// 授权方企业类型，认证号：verified, 注册号：unverified
        /// </summary>
        public string corp_type { get; set; }

        /// <summary>
        /// 授权方企业方形头像
        /// </summary>
        public string corp_square_logo_url { get; set; }

        /// <summary>
        /// 授权方企业用户规模
        /// </summary>
        public string corp_user_max { get; set; }

        /// <summary>
        /// 授权方企业应用数量上限
        /// </summary>
        public string corp_agent_max { get; set; }

        /// <summary>
        /// 授权方企业的主体名称(仅认证过的企业有)
        /// </summary>
        public string corp_full_name { get; set; }

        /// <summary>
        /// 认证到期时间
        /// </summary>
        public string verified_end_time { get; set; }

        /// <summary>
        /// 企业类型
        /// </summary>
        public string subject_type { get; set; }

        /// <summary>
        /// 授权企业在微工作台(原企业号)的二维码，可用于关注微工作台
        /// </summary>
        public string corp_wxqrcode { get; set; }

        /// <summary>
        /// 企业规模。当企业未设置该属性时，值为空
        /// </summary>
        public string corp_scale { get; set; }

        /// <summary>
        /// 企业所属行业。当企业未设置该属性时，值为空
        /// </summary>
        public string corp_industry { get; set; }

        /// <summary>
        /// 企业所属子行业。当企业未设置该属性时，值为空
        /// </summary>
        public string corp_sub_industry { get; set; }

        /// <summary>
        /// 企业所在地区
        /// </summary>
        public string location { get; set; }
    }
    /// <summary>
    /// 授权信息
    /// </summary>
    public class auth_info
    {
        /// <summary>
        /// 授权的应用信息
        /// </summary>
        public List<agent> agent { get; set; }

        /// <summary>
        /// 授权管理员的信息
        /// </summary>
        public auth_user_info auth_user_info { get; set; }
    }

    /// <summary>
    /// 授权的应用信息
    /// </summary>
    public class agent
    {
        /// <summary>
        /// 授权方应用id
        /// </summary>
        public string agentid { get; set; }

        /// <summary>
        /// 授权方应用名字
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 授权方应用圆形头像
        /// </summary>
        public string round_logo_url { get; set; }

        /// <summary>
        /// 授权方应用方形头像
        /// </summary>
        public string square_logo_url { get; set; }

        /// <summary>
        /// 应用id
        /// </summary>
        public string appid { get; set; }

        /// <summary>
        /// 应用对应的权限
        /// </summary>
        public privilege privilege { get; set; }
    }

    /// <summary>
    /// App permission scope; the arrays can be missing from the response, so they may be null.
    /// </summary>
    public class privilege
    {
        /// <summary>
        /// 权限等级
        /// </summary>
        public int level { get; set; }
        /// <summary>
        /// 授权方的应用可见范围（部门）
        /// </summary>
        public string[] allow_party { get; set; }

        /// <summary>
        /// 授权方的应用可见范围（成员）
        /// </summary>
        public string[] allow_user { get; set; }

        /// <summary>
        /// 授权方的应用可见范围（标签）
        /// </summary>
        public string[] allow_tag { get; set; }

        /// <summary>
        /// 额外通讯录（部门）
        /// </summary>
        public string[] extra_party { get; set; }

        /// <summary>
        /// 额外通讯录（成员）
        /// </summary>
        public string[] extra_user { get; set; }

        /// <summary>
        /// 额外通讯录（标签）
        /// </summary>
        public string[] extra_tag { get; set; }
    }



    /// <summary>
    /// Administrator who granted the authorisation.
    /// </summary>
    public class auth_user_info
    {
        /// <summary>
        /// 授权管理员的userid
        /// </summary>
        public string userid { get; set; }

        /// <summary>
        /// 授权管理员的名字
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 授权管理员的头像
        /// </summary>
        public string avatar { get; set; }

    }

    /// <summary>
    /// UserID换OpenID
    /// </summary>
    public class useridinfo {
        /// <summary>
        /// 企业成员的UserID
        /// </summary>
        public string userid { get; set; }
    }

    /// <summary>
    /// UserID转OpenID返回
    /// </summary>
    public class OpenidInfo : BaseQyApiResult {
        /// <summary>
        /// 企业成员的OpenID
        /// </summary>
        public string openid { get; set; }
    }

    /// <summary>
    /// List of external contact ids; an errcode other than 0 means the list should not be trusted.
    /// </summary>
    public class GetExternalResult : BaseQyApiResult {
        /// <summary>
        /// 外部联系人id列表
        /// </summary>
        public List<string> external_userid { get; set; }
    }
    /// <summary>
    /// Detail of one external contact wrapped with the shared errcode and errmsg.
    /// </summary>
    public class ExternalDetailResult : BaseQyApiResult {
        /// <summary>
        /// 外部联系人信息
        /// </summary>
        public external_contact external_contact { get; set; }
    }
    /// <summary>
    /// 外部联系人信息
    /// </summary>
    public class external_contact {
        /// <summary>
        /// 外部联系人的userid，注意不是企业成员的帐号
        /// </summary>
        public string external_userid { get; set; }
        /// <summary>
        /// 外部联系人的名称
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 外部联系人的职位，如果外部企业或用户选择隐藏职位，则不返回，仅当联系人类型是企业微信用户时有此字段
        /// </summary>
        public string position { get; set; }
        /// <summary>
        /// 外部联系人头像
        /// </summary>
        public string avatar { get; set; }
        /// <summary>
        /// 外部联系人所在企业的简称，仅当联系人类型是企业微信用户时有此字段
        /// </summary>
        public string corp_name { get; set; }
        /// <summary>
        /// 外部联系人所在企业的主体名称，仅当联系人类型是企业微信用户时有此字段
        /// </summary>
        public string corp_full_name { get; set; }
        /// <summary>
        /// 外部联系人的类型，1表示该外部联系人是微信用户，2表示该外部联系人是企业微信用户
        /// </summary>
        public int type { get; set; }
        /// <summary>
        /// 外部联系人性别 0-未知 1-男性 2-女性
        /// </summary>
        public string gender { get; set; }
        /// <summary>
        /// 外部联系人在微信开放平台的唯一身份标识（微信unionid），通过此字段企业可将外部联系人与公众号/小程序用户关联起来。仅当联系人类型是微信用户，且企业或第三方服务商绑定了微信开发者ID有此字段。查看绑定方法
        /// </summary>
        public string unionid { get; set; }
        /// <summary>
        /// 外部联系人的自定义展示信息，可以有多个字段和多种类型，包括文本，网页和小程序，仅当联系人类型是企业微信用户时有此字段，字段详情见对外属性
        /// </summary>
        public external_profile external_profile { get; set; }

        /// <summary>
        /// 添加此用户的企业成员的userid，仅自建应用包含配置了客户联系功能的成员才会返回改字段
        /// </summary>
        public List<follow_user> follow_user { get; set; }
    }
    /// <summary>
    /// 外部联系人的自定义展示信息
    /// </summary>
    public class external_profile
    {
        /// <summary>
        /// 自定义属性
        /// </summary>
        public List<external_profile_attr> external_attr { get; set; }
    }

    /// <summary>
    /// Custom attribute; only the sub-object matching type is expected to be filled, and the others
    /// stay null.
    /// </summary>
    public class external_profile_attr
    {
        /// <summary>
        /// 属性类型: 0-本文 1-网页 2-小程序
        /// </summary>
        public string type { get; set; }
        /// <summary>
        /// 属性名称 需要先确保在管理端有创建该属性，否则会忽略
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 文本类型的属性
        /// </summary>
        public external_profile_attr_text text { get; set; }
        /// <summary>
        /// 网页类型的属性
        /// </summary>
        public external_profile_attr_web web { get; set; }
        /// <summary>
        /// 小程序类型的属性
        /// </summary>
        public external_profile_attr_miniprogram miniprogram { get; set; }
    }

    /// <summary>
    /// 文本类型的属性
    /// </summary>
    public class external_profile_attr_text
    {
        /// <summary>
        /// 文本属性内容
        /// </summary>
        public string value { get; set; }
    }

    /// <summary>
    /// 网页类型的属性
    /// </summary>
    public class external_profile_attr_web
    {
        /// <summary>
        /// 网页的url，必须包含http或者https头
        /// </summary>
        public string url { get; set; }
        /// <summary>
        /// 网页的展示标题，长度限制12个UTF8字符 否
        /// </summary>
        public string title { get; set; }
    }

    /// <summary>
    /// 小程序类型的属性
    /// </summary>
    public class external_profile_attr_miniprogram
    {
        /// <summary>
        /// 小程序appid，必须是有在本企业安装授权的小程序，否则会被忽略
        /// </summary>
        public string appid { get; set; }
        /// <summary>
        /// 小程序的页面路径
        /// </summary>
        public string pagepath { get; set; }
        /// <summary>
        /// 小程序的展示标题，长度限制12个UTF8字符
        /// </summary>
        public string title { get; set; }
    }

    /// <summary>
    /// 添加此用户的企业成员的userid，仅自建应用包含配置了客户联系功能的成员才会返回改字段
    /// </summary>
    public class follow_user
    {
        /// <summary>
        /// 添加了此外部联系人的企业成员userid
        /// </summary>
        public string userid { get; set; }

        /// <summary>
        /// 企业成员对此外部联系人的备注
        /// </summary>
        public string remark { get; set; }

        /// <summary>
        /// 企业成员对此外部联系人的描述
        /// </summary>
        public string description { get; set; }

        /// <summary>
        /// 企业成员添加此外部联系人的时间
        /// </summary>
        public string createtime { get; set; }
        /// <summary>
        /// 企业成员对此外部联系人打的标签
        /// </summary>
        public List<follow_user_tags> tags {get;set;}

        /// <summary>
        /// 此用户对外部企业成员的备注企业名称
        /// </summary>
        public string remark_corp_name { get; set; }
        /// <summary>
        /// 此用户对外部企业成员的备注手机号
        /// </summary>

        public string remark_mobiles { get; set; }

        /// <summary>
        /// 发起添加的userid
        /// </summary>
        public string oper_userid { get; set; }
        /// <summary>
        /// 企业成员添加此客户的来源
        /// </summary>
        public string add_way { get; set; }
        /// <summary>
        /// 添加此客户的渠道参数
        /// </summary>
        public string state { get; set; }
    }

    /// <summary>
    /// Tag entry; type is kept as raw text.
    /// </summary>
    public class follow_user_tags
    {
        /// <summary>
        /// 标签分组名称
        /// </summary>
        public string group_name { get; set; }
        /// <summary>
        /// 标签名称
        /// </summary>
        public string tag_name { get; set; }

        /// <summary>
        /// 标签类型
        /// </summary>
        public string type { get; set; }
    }

    /// <summary>
    /// Web authorisation token response; it has no errcode or errmsg fields because it does not
    /// derive from BaseQyApiResult.
    /// </summary>
    public class WebAccessToken
    {
        /// <summary>
        /// 网页授权接口调用凭证,注意：此access_token与基础支持的access_token不同
        /// </summary>
        public string access_token { get; set; }

        /// <summary>
        /// access_token接口调用凭证超时时间，单位（秒
        /// </summary>
        public int expires_in { get; set; }

        /// <summary>
        /// 用户刷新access_token
        /// </summary>
        public string refresh_token { get; set; }

        /// <summary>
        /// 用户唯一标识，请注意，在未关注公众号时，用户访问公众号的网页，也会产生一个用户和公众号唯一的OpenID
        /// </summary>
        public string openid { get; set; }

        /// <summary>
        /// 用户授权的作用域，使用逗号（,）分隔
        /// </summary>
        public string scope { get; set; }
    }

    /// <summary>
    /// 回访
    /// </summary>
    public class ReturnVisitDto
    {
        /// <summary>
        /// 回访id
        /// </summary>
        public string ReturnVisitId { get; set; }


        /// <summary>
        /// 姓名
        /// </summary>
        public string Name { get; set; }


        /// <summary>
        /// 手机号
        /// </summary>
        public string Phone { get; set; }


        /// <summary>
        /// 头像
        /// </summary>
        public string Avatar { get; set; }

        /// <summary>
        /// 回访分类
        /// </summary>
        public int Classify { get; set; }

        /// <summary>
        /// 回访内容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 回访时间
        /// </summary>
        public long Time { get; set; }

        /// <summary>
        /// 下次回访时间
        /// </summary>
        public long NextTime { get; set; }

        /// <summary>
        /// 回访时间
        /// </summary>
        public DateTime TimeDate { get; set; }

        /// <summary>
        /// 下次回访时间
        /// </summary>
        public DateTime NextTimeDate { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 账号
        /// </summary>
        public string MasterAccount { get; set; }

        /// <summary>
        /// 回访分类中文
        /// </summary>
        public string ClassifyCh
        {
            // A direct cast to the enum, so an int with no matching member still converts, and its
            // text then depends on ConvertToDesc.
            get
            {
                return LuckEnumUtil.ConvertToDesc((ReturnClassifyEnum)Classify);
            }
        }

        /// <summary>
        /// 创建时间中文
        /// </summary>
        public string CreateTimeCh
        {
            // Formats the long CreateTime; it uses the same encoding that ToDateTimeStrByLong
            // expects for every time field here.
            get
            {
                // Fixed 24-hour format, so the result sorts as text in time order.
                return StringExtension.ToDateTimeStrByLong(CreateTime, "yyyy-MM-dd HH:mm:ss");
            }
        }

        /// <summary>
        /// 回访时间中文
        /// </summary>
        public string TimeCh
        {
            get
            {
                // Same formatting as CreateTimeCh, applied to the visit time.
                return StringExtension.ToDateTimeStrByLong(Time, "yyyy-MM-dd HH:mm:ss");
            }
        }

        /// <summary>
        /// 下次回访时间中文
        /// </summary>
        public string NextTimeCh
        {
            get
            {
                // Same formatting applied to the next visit time; 0 is formatted like any other
                // value.
                return StringExtension.ToDateTimeStrByLong(NextTime, "yyyy-MM-dd HH:mm:ss");
            }
        }
    }

    /// <summary>
    /// 首页回访
    /// </summary>

    public class ReturnVisitTopDto
    {
        /// <summary>
        /// 回访Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        public string Name { get; set; }


        /// <summary>
        /// 手机号
        /// </summary>
        public string Phone { get; set; }
        

        /// <summary>
        /// 下次回访时间
        /// </summary>
        public long NextTime { get; set; }

        /// <summary>
        /// 下次回访时间中文
        /// </summary>
        public string NextTimeCh
        {
            get
            {
                // Same 24-hour formatting as on ReturnVisitDto.
                return StringExtension.ToDateTimeStrByLong(NextTime, "yyyy-MM-dd HH:mm:ss");
            }
        }

        /// <summary>
        /// 隐藏中间四位的手机号
        /// </summary>
        public string PhoneCh
        {
            // Masks the four middle digits only when Phone is exactly 11 characters; for example
            // 13812345678 becomes 138****5678.
            get
            {
                string result = string.Empty;
                // Whitespace or null fails this check and falls through to the else branch.
                if (!string.IsNullOrWhiteSpace(Phone) && Phone.Length == 11)
                {
                    result = Phone.Substring(0, 3) + "****" + Phone.Substring(7, 4);
                }
                else
                {
                    // Any other length, including null, is passed through unmasked.
                    result = Phone;
                }
                return result;
            }
        }
    }

    public class EnterpriseExternalDto
    {
        /// <summary>
        /// 外部联系人的userid，注意不是企业成员的帐号
        /// </summary>
        public string ExternalUserid { get; set; }
        /// <summary>
        /// 外部联系人的名称
        /// </summary>
        public string Name { get; set; }


        /// <summary>
        /// 外部联系人性别 0-未知 1-男性 2-女性
        /// </summary>
        public string Gender { get; set; }

        /// <summary>
        /// 企业员工账号
        /// </summary>
        public string MasterAccount { get; set; }

        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }


        /// <summary>
        /// 添加时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 企业微信头像
        /// </summary>
        public string Avatar { get; set; }
        /// <summary>
        /// 添加时间中文
        /// </summary>
        public string CreateTimeCh
        {
            get
            {
                // Same 24-hour formatting as the other time text fields.
                return StringExtension.ToDateTimeStrByLong(CreateTime, "yyyy-MM-dd HH:mm:ss");
            }
        }

        /// <summary>
        /// 外部联系人的类型
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// Gender arrives as the text "1" or "2"; any other value, including null or "0", shows as
        /// unknown.
        /// </summary>
        public string GenderCh {
            get {
                string re = "未知";
                // Ordinal string compare, so a value with surrounding spaces does not match.
                if (Gender == "1")
                {
                    re = "男";
                }
                else if (Gender == "2")
                {
                    re = "女";
                }
                return re;
            }
        }
    }

    /// <summary>
    /// 获取外部联系人列表
    /// </summary>
    public class EnterpriseExternalSearchDto {
        /// <summary>
        /// 页码
        /// </summary>
        public int page { get; set; }
        /// <summary>
        /// 一页数量
        /// </summary>
        public int rows { get; set; }
        /// <summary>
        /// 关键字
        /// </summary>
        public string key { get; set; }
        /// <summary>
        /// 门店id
        /// </summary>
        public string shopid { get; set; }
        /// <summary>
        /// 操作员id
        /// </summary>
        public string masterid { get; set; }
    }


    /// <summary>
    /// 客户列表筛选
    /// </summary>
    public class QyWechatSearchDto {
        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime STime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime ETime { get; set; }

        /// <summary>
        ///  0 - 添加了此外部联系人的所有用户 1-该外部联系人的添加人 -1-所有的外部联系人
        /// </summary>
        public int Role { get; set; }
    }
}
