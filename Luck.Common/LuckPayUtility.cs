using System.Collections.Generic;
using Luck.Common.Log4Net;
using Luck.Garvetra.Core;
using Newtonsoft.Json;

namespace Luck.Common
{
    /// <summary>
    /// 点餐下单数据上报
    /// </summary>
    public class LuckOrderFoodSourceData
    {
        /// <summary>
        ///商户编号
        /// </summary>
        public string merchant_no { get; set; }
        /// <summary>
        ///终端编号
        /// </summary>
        public string terminal_id { get; set; }

        /// <summary>
        /// 餐饮商家门店号（传入对接方的shopId）
        /// </summary>
        public string out_shop_no { get; set; }

        /// <summary>
        /// 作为开卡授权appid（非必填）
        /// </summary>
        public string sub_appid { get; set; }

        /// <summary>
        /// 会员id（未上传开卡前提下不必填，支付成功后必填）
        /// </summary>
        public string openid { get; set; }

        /// <summary>
        /// 免密支付token(备用对接会员支付功能)
        /// </summary>
        public string login_token { get; set; }

        /// <summary>
        /// No JsonProperty attributes are used, so property names are the JSON keys, and renaming a
        /// property changes what the gateway receives.
        /// </summary>
        public string order_entry { get; set; }

        /// <summary>
        ///支付金额
        /// </summary>
        public int total_amount { get; set; }

        /// <summary>
        ///优惠金额（非必填）
        /// </summary>
        public int discount_amount { get; set; }

        /// <summary>
        ///现金支付金额（非必填）
        /// </summary>
        public int user_amount { get; set; }
        /// <summary>
        ///0：创单，3：退单，10：支付订单
        /// </summary>
        public string status { get; set; }


        /// <summary>
        /// 点餐请求时间
        /// </summary>
        public string action_time { get; set; }
        /// <summary>
        ///支付成功时间
        /// </summary>
        public string pay_time { get; set; }
        /// <summary>
        ///交易号
        /// </summary>
        public string transaction_id { get; set; }
        /// <summary>
        ///拉卡拉系统支付号
        /// </summary>
        public string out_trade_no { get; set; }
        /// <summary>
        ///点餐订单号
        /// </summary>
        public string out_order_no { get; set; }
        /// <summary>
        ///桌号台号
        /// </summary>
        public string out_table_no { get; set; }
        ///<summary>
        ///就餐人数
        ///</summary>
        public string people_count { get; set; }
        /// <summary>
        /// The upload drops null properties, so a null dish_list is omitted rather than sent as
        /// null. Value-type fields such as total_amount, discount_amount and user_amount cannot be
        /// null, so they are always sent, as 0 when unset.
        /// </summary>
        public List<DishListData> dish_list { get; set; }
    }
    /// <summary>
    ///菜品数据
    /// </summary>
    public class DishListData
    {
        /// <summary>
        ///菜品编号
        /// </summary>
        public string out_dish_no { get; set; }
        /// <summary>
        ///菜品名称
        /// </summary>
        public string name { get; set; }
        /// <summary>
        ///菜品价格
        /// </summary>
        public int price { get; set; }
        /// <summary>
        ///菜品单位
        /// </summary>
        public string unit { get; set; }
        /// <summary>
        ///菜品数量
        /// </summary>
        public float count { get; set; }
    }

    public class PropertiesDta
    {
        public string taste { get; set; }
        public string cuisine { get; set; }
        public string main_material { get; set; }
        public string ingredients { get; set; }
        /// <summary>
        /// Unlike the string fields above, this is a float, so it is sent as a JSON number and as 0
        /// when unset.
        /// </summary>
        public float others { get; set; }
    }


    /// <summary>
    /// 小程序接口从微信获取openid请求参数对象
    /// </summary>
    /// <remarks>https://developers.weixin.qq.com/miniprogram/dev/api-backend/open-api/login/auth.code2Session.html</remarks>
    public class jscode2sessionResult
    {
        /// <summary>
        /// 响应状态码
        /// </summary>
        public int status { get; set; }

        /// <summary>
        /// 接入平台返回的code
        /// </summary>
        public string code { get; set; }

        /// <summary>
        /// 接入平台返回的code说明
        /// </summary>
        public string msg { get; set; }

        /// <summary>
        /// 小程序至服务器的会话凭证
        /// </summary>
        public SessionResultData data { get; set; }

    }
    /// <summary>
    /// This is filled by deserialization. Any field the response lacks stays null, so openid and
    /// unionid must be checked before use.
    /// </summary>
    public class SessionResultData
    {
        /// <summary>
        /// 会话密钥
        /// </summary>
        /// <value>STRING</value>
        public string session_key { get; set; }

        /// <summary>
        /// 用户在小程序平台的唯一标识符 在满足 UnionID 下发条件的情况下会返回 若当前小程序已绑定到微信开放平台帐号下会返回
        /// </summary>
        /// <value>STRING</value>
        public string openid { get; set; }

        /// <summary>
        /// 用户在开放平台的唯一标识符 若当前小程序已绑定到微信开放平台帐号下会返回 详见UnionID 机制说明。
        /// </summary>
        /// <value>STRING</value>
        public string unionid { get; set; }
    }
}
