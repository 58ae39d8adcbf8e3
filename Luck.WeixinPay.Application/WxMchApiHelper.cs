/*
 * Wraps the WeChat Pay v3 merchant-coupon (商家券) endpoints of the SKIT Tenpay client in static
 * helpers: uploading a marketing image, creating and editing a coupon stock, setting the event
 * callback URL, deactivating a coupon, querying one user's coupon and marking it used. The coupon
 * methods follow the same path: they build a fresh WechatTenpayClient from the merchant settings
 * in WXMerchantSettingDto, fill one request, await the call and turn the outcome into a
 * ToResultJson. Nothing is shared between calls, so each helper can be called on its own. The
 * create request takes its logo from bsinfo.CouponImageUrl. FindHmacSignTempStr is separate from
 * the v3 client and builds an uppercase HMAC-SHA256 signature over a DTO using the merchant's v2
 * secret.
 */
using Luck.Common.Extensions;

using Luck.Common.Log4Net;

using Luck.Common.Utility;

using Luck.Garvetra.Core;

using Luck.Garvetra.Domain.Entities;

using Luck.Garvetra.DTO;

using Luck.Weixin.DTO;

using SKIT.FlurlHttpClient.Wechat.TenpayV3;

using SKIT.FlurlHttpClient.Wechat.TenpayV3.Models;

using SKIT.FlurlHttpClient.Wechat.TenpayV3.Settings;

using System;

using System.Collections.Generic;

using System.Security.Cryptography;

using System.Text;

using System.Threading.Tasks;



namespace Luck.WeixinPay.Application

{

    /// <summary>

    /// 微信支付商户接口

    /// </summary>

    public static class WxMchApiHelper

    {

        #region 1--图片上传API

        /// <summary>
        /// Uploads a base64-encoded image as marketing media and, on success, returns the MediaUrl
        /// string in result.data. Every outcome comes back as a ToResultJson: status 1 with code
        /// "000000" on success, or status 0 with code "009901" and a message on an API error or an
        /// exception. No exception escapes to the caller.
        /// </summary>
        public static async Task<ToResultJson> UploadMarketingMediaImageAsync(string imgBase64, WXMerchantSettingDto setParam)

        {

            // Created before the try so that both the API-error branch and the catch block fill
            // and return this same object.
            ToResultJson result = new ToResultJson();

            try

            {

                //1--生命证书变量

                var certificateManager = new InMemoryCertificateManager();//证书对象



                //2--生命微信支付客户端对象

                WechatTenpayClientOptions options = new WechatTenpayClientOptions();

                // The client identifies itself with BelongMerchantId. The v3 secret, certificate
                // serial number and private-key string are passed as they are stored, and the
                // library signs requests with them.
                options.MerchantId = setParam.BelongMerchantId;

                options.MerchantV3Secret = setParam.MerchantV3Secret;//APIV3（密钥）

                options.MerchantCertSerialNumber = setParam.MerchantCertSerialNumber;//模式证书序列号（）

                options.MerchantCertPrivateKey = setParam.MerchantCertPrivateKey;//商户证书秘钥（证书私钥字符串）

                options.CertificateManager = certificateManager;//证书

                // The certificate manager and the client are new on every call and start with
                // nothing cached, so no certificate state carries over between helpers.
                var client = new WechatTenpayClient(options);



                //3--组合发送数据

                byte[] fTyepy = Convert.FromBase64String(imgBase64);

                // Convert.FromBase64String has already run by this point. A null or malformed
                // imgBase64 throws there, before any request is sent, and the catch below reports
                // it as an upload exception.
                UploadMarketingMediaImageRequest request = new UploadMarketingMediaImageRequest()

                {

                    FileBytes = fTyepy

                };

                UploadMarketingMediaImageResponse response = await client.ExecuteUploadMarketingMediaImageAsync(request);

                // A failed API call is not thrown as an exception here; it returns a response
                // whose ErrorCode and ErrorMessage are copied into msg and the log.
                if (response.IsSuccessful())

                {

                    result.status = 1;

                    result.code = "000000";

                    // Only the media URL is returned, not the whole response, so callers read
                    // result.data as a string.
                    result.data = response.MediaUrl;

                    return result;

                }

                else

                {

                    result.status = 0;

                    result.code = "009901";

                    result.msg = string.Format("图片上传失败,错误代码:{0},错误描述:{1}", response.ErrorCode, response.ErrorMessage);

                    LoggerHelper.Error(string.Format("微信商家券-图片上传失败,错误代码:{0},错误描述:{1}", response.ErrorCode, response.ErrorMessage));

                    return result;

                }

            }

            catch (Exception ex)

            {

                // Any exception, such as a decode failure, a network error or a library error,
                // gets the same failure code as an API rejection; callers can tell the two apart
                // only by msg.
                result.status = 0;

                result.code = "009901";

                result.msg = string.Format("微信商家券-图片上传异常,错误描述:{0}", ex.Message);

                LoggerHelper.Error(string.Format("微信商家券-图片上传异常,错误描述:{0}", ex.Message),ex);

                return result;

            }

        }

        #endregion



        #region 2--创建商户券API

        /// <summary>

        /// 创建商户券API

        /// </summary>

        /// <param name="conponInfo">卡券对象</param>

        /// <param name="bsinfo">微信卡券批量对象</param>

        /// <param name="setParam">商户号配置</param>

        /// <returns></returns>

        public static async Task<ToResultJson> CreateMarketingBusifavorStockAsync(ConponInfo conponInfo, WXBusifavorStocks bsinfo, WXMerchantSettingDto setParam)

        {

            // Unlike the other helpers, the catch block of this method does not return; it falls
            // through to the final return of this same object.
            ToResultJson result = new ToResultJson();

            try

            {

                // 1--证书对象

                var certificateManager = new InMemoryCertificateManager();

                // 2--证书信息

                WechatTenpayClientOptions options = new WechatTenpayClientOptions();

                // The client runs as BelongMerchantId, while the request's BelongMerchantId field
                // below is set from setParam.MerchantId, so the two settings feed different roles.
                options.MerchantId = setParam.BelongMerchantId;

                options.MerchantV3Secret = setParam.MerchantV3Secret;//APIV3（密钥）

                options.MerchantCertSerialNumber = setParam.MerchantCertSerialNumber;//模式证书序列号（）

                options.MerchantCertPrivateKey = setParam.MerchantCertPrivateKey;//商户证书秘钥（证书私钥字符串）

                options.CertificateManager = certificateManager;//证书

                // 3--实例化微信支付API客户端

                var client = new WechatTenpayClient(options);

                // 4--创建商户券API

                var request = new CreateMarketingBusifavorStockRequest();

                request.StockName = conponInfo.Title; //微信小程序核销页面标题名称,配置优惠券活动(显示"优惠券活动"),配置预存特权(显示"会员特权")

                // This field takes MerchantId, not the BelongMerchantId used for the client
                // options above.
                request.BelongMerchantId = setParam.MerchantId;

                request.GoodsName = bsinfo.GoodsName;//彩金金额显示

                // Category 2 maps to DISCOUNT and 3 to EXCHANGE. Every other value, including 1, 6
                // and any unknown number, becomes NORMAL. The second switch on Category below must
                // stay in step with this one, because it fills the rule object that matches the
                // chosen StockType.
                switch (conponInfo.Category)// 优惠券类型(1-代金券 2-折扣券 3-兑换替代 6-与彩金券 优惠券类型 只能配置一个)

                {

                    case 2:

                        request.StockType = "DISCOUNT"; break;//折扣券

                    case 3:

                        request.StockType = "EXCHANGE"; break;//兑换替代

                    default:

                        request.StockType = "NORMAL"; break;//代金券

                }

                //卡卷模板核销规则

                request.CouponUseRule = new CreateMarketingBusifavorStockRequest.Types.CouponUseRule();

                //有效期限的设置

                request.CouponUseRule.CouponAvailableTime = new CreateMarketingBusifavorStockRequest.Types.CouponUseRule.Types.CouponAvailableTime();

                // ValidType picks how the validity window is built. A value outside 1–4 matches no
                // case and leaves CouponAvailableTime empty, with no begin or end time.
                switch (conponInfo.ValidType)

                {

                    case 1://固定用户可用日期

                        // Fixed mode simply opens the stock from the moment of the call for one
                        // calendar year.
                        request.CouponUseRule.CouponAvailableTime.AvailableBeginTime = new DateTimeOffset(DateTime.Now);//时间可用开始时间

                        request.CouponUseRule.CouponAvailableTime.AvailableEndTime = new DateTimeOffset(DateTime.Now.AddYears(1));//时间可用结束时间

                        break;

                    case 2://指定日期

                        // The start value's digits get "000000" appended and the end value's get
                        // "235959" before ToDateTimeByLong converts them. A stored value D
                        // therefore becomes D000000 for the start and D235959 for the end, which
                        // makes the end inclusive through the last second of that day.
                        DateTime startTime = long.Parse(conponInfo.ValidStartTime.ToString() + "000000").ToDateTimeByLong();

                        DateTime endTime = long.Parse(conponInfo.ValidEndTime.ToString() + "235959").ToDateTimeByLong();

                        TimeSpan ts = endTime.Subtract(startTime);

                        // Spans longer than 365 days are cut to start + 365 days. For example, a
                        // 400-day range keeps its start and ends 365 days later, while a 200-day
                        // range keeps its own end time.
                        if (ts.TotalDays > 365)//优惠券生效时间能不能大于365天

                        {

                            request.CouponUseRule.CouponAvailableTime.AvailableBeginTime = new DateTimeOffset(startTime);//时间可用开始时间

                            request.CouponUseRule.CouponAvailableTime.AvailableEndTime = new DateTimeOffset(startTime.AddDays(365));//时间可用结束时间

                        }

                        else

                        {

                            request.CouponUseRule.CouponAvailableTime.AvailableBeginTime = new DateTimeOffset(startTime);//时间可用开始时间

                            request.CouponUseRule.CouponAvailableTime.AvailableEndTime = new DateTimeOffset(endTime);//时间可用结束时间

                        }

                        break;

                    case 3://领取后N天可用

                        request.CouponUseRule.CouponAvailableTime.AvailableBeginTime = new DateTimeOffset(DateTime.Now);//时间可用开始时间

                        request.CouponUseRule.CouponAvailableTime.AvailableEndTime = new DateTimeOffset(DateTime.Now.AddYears(1));//时间可用结束时间

                        // The days-after-receipt count is capped at 365: ValidDays 500 sends 365,
                        // and ValidDays 30 sends 30. The stock window itself is still now to one
                        // year ahead.
                        request.CouponUseRule.CouponAvailableTime.AvailableDaysAfterReceive = conponInfo.ValidDays > 365 ? 365 : conponInfo.ValidDays;//领取后N天可使用优惠券

                        break;

                    case 4://领取后N-M天可用

                        request.CouponUseRule.CouponAvailableTime.AvailableBeginTime = new DateTimeOffset(DateTime.Now);//时间可用开始时间

                        request.CouponUseRule.CouponAvailableTime.AvailableEndTime = new DateTimeOffset(DateTime.Now.AddYears(1));//时间可用结束时间

                        request.CouponUseRule.CouponAvailableTime.AvailableDaysAfterReceive = conponInfo.ValidDays > 365 ? 365 : conponInfo.ValidDays;//领取后N天可使用优惠券

                        // Same as case 3, but with a fixed one-day wait after receipt before the
                        // coupon becomes usable.
                        request.CouponUseRule.CouponAvailableTime.WaitDaysAfterReceive = 1;//领取后M天可用

                        break;

                }

                // Fills the rule object for the StockType chosen above: DiscountCoupon for 2,
                // ExchangeCoupon for 3, NormalCoupon for everything else. Exactly one of them is
                // set on CouponUseRule.
                switch (conponInfo.Category) //优惠券类型(1-代金券 2-折扣券 3-兑换替代 6-与彩金券 优惠券类型 只能配置一个)

                {

                    case 2:

                        #region 折扣券可配置字段

                        //[变价字段名: discount_coupon]

                        //[变价字段名: use_method]

                        request.CouponUseRule.DiscountCoupon = new CreateMarketingBusifavorStockRequest.Types.CouponUseRule.Types.DiscountCoupon();

                        // UseType 1 means no minimum spend and 2 means a spend threshold. Any
                        // other value leaves TransactionMinimum and DiscountPercent unset on the
                        // new DiscountCoupon.
                        if (conponInfo.UseType == 1)//无门槛使用

                        {

                            request.CouponUseRule.DiscountCoupon.TransactionMinimum = 0;

                            // The percentage is DiscountValue × 10 rounded to an integer, so
                            // DiscountValue 8.5 sends 85. When DiscountWay is not 1, no
                            // DiscountPercent is set.
                            if (conponInfo.DiscountWay == 1) //折扣方式(1-折扣率 2-直接抵扣)

                            {

                                //折扣率(商家卡券折扣率(如果优惠券类型为“折扣券,DiscountCoupon”时,必须使用折扣率)(设值，取值区间:30-90，单位:10%)

                                request.CouponUseRule.DiscountCoupon.DiscountPercent = Convert.ToInt32(conponInfo.DiscountValue * 10);

                            }

                        }

                        else if (conponInfo.UseType == 2)//满额使用

                        {

                            // The threshold is sent in fen, so WithUseAmount × 100: 50.5 yuan
                            // becomes 5050.
                            request.CouponUseRule.DiscountCoupon.TransactionMinimum = Convert.ToInt32(conponInfo.WithUseAmount * 100);

                            if (conponInfo.DiscountWay == 1) //折扣方式(1-折扣率 2-直接抵扣)

                            {

                                //折扣率(商家卡券折扣率(如果优惠券类型为“折扣券,DiscountCoupon”时,必须使用折扣率)(设值，取值区间:30-90，单位:10%)

                                request.CouponUseRule.DiscountCoupon.DiscountPercent = Convert.ToInt32(conponInfo.DiscountValue * 10);

                            }

                        }

                        // Discount coupons, like normal ones, are redeemed with PAYMENT_CODE; only
                        // exchange coupons use OFF_LINE.
                        request.CouponUseRule.UseMethod = "PAYMENT_CODE";

                        #endregion

                        break;

                    case 3:

                        #region 兑换替代

                        //[变价字段名: exchange_coupon]

                        //[变价字段名: use_method]

                        request.CouponUseRule.ExchangeCoupon = new CreateMarketingBusifavorStockRequest.Types.CouponUseRule.Types.ExchangeCoupon();

                        // Exchange coupons are always sent with a price of 0 and no minimum,
                        // whatever ConponInfo holds.
                        request.CouponUseRule.ExchangeCoupon.ExchangePrice = 0;//替换券折扣后的实际交易金额(单位:分)

                        request.CouponUseRule.ExchangeCoupon.TransactionMinimum = 0;//不满此金额无法兑换(不设置或者0为不限制)

                        request.CouponUseRule.UseMethod = "OFF_LINE";

                        #endregion

                        break;

                    default:

                        #region 代金券可配置字段

                        //[变价字段名: normal_coupon]

                        //[变价字段名: use_method]

                        request.CouponUseRule.UseMethod = "PAYMENT_CODE";

                        request.CouponUseRule.NormalCoupon = new CreateMarketingBusifavorStockRequest.Types.CouponUseRule.Types.NormalCoupon();

                        // Works the same way as the discount branch, but the amount is
                        // DiscountValue × 100 in fen (for example, 10 yuan sends 1000). It is set
                        // only when DiscountWay is 1, and is left unset for UseType values other
                        // than 1 or 2.
                        if (conponInfo.UseType == 1)//无门槛使用

                        {

                            request.CouponUseRule.NormalCoupon.TransactionMinimum = 0;//交易满额(不设置或者0为不限制)(使用订单金额需满足的最低金额(设值，单位:分))(如果优惠券类型为“满减券,NormalCoupon”时,必须配置此字段)

                            if (conponInfo.DiscountWay == 1) //折扣方式(1-折扣率 2-直接抵扣)

                            {

                                //减免金额(如果优惠券类型为“满减券,NormalCoupon”时需设置此字段(设值，取值区间:1-300000，单位:分))

                                request.CouponUseRule.NormalCoupon.DiscountAmount = Convert.ToInt32(conponInfo.DiscountValue * 100);

                            }

                        }

                        else if (conponInfo.UseType == 2)//满额使用

                        {

                            request.CouponUseRule.NormalCoupon.TransactionMinimum = Convert.ToInt32(conponInfo.WithUseAmount * 100);//交易满额(不设置或者0为不限制)(使用订单金额需满足的最低金额(设值，单位:分))(如果优惠券类型为“满减券,NormalCoupon”时,必须配置此字段)

                            if (conponInfo.DiscountWay == 1) //折扣方式(1-折扣率 2-直接抵扣)

                            {

                                //减免金额(如果优惠券类型为“满减券,NormalCoupon”时需设置此字段(设值，取值区间:1-300000，单位:分))

                                request.CouponUseRule.NormalCoupon.DiscountAmount = Convert.ToInt32(conponInfo.DiscountValue * 100);

                            }

                        }

                        #endregion

                        break;

                }

                // 5--适用门店及使用说明

                request.StockSendRule = new CreateMarketingBusifavorStockRequest.Types.StockSendRule();

                // Quota is passed unchanged as the total number of coupons the stock may issue.
                request.StockSendRule.MaxCoupons = conponInfo.Quota;

                // 100 is the default per-user limit.
                request.StockSendRule.MaxCouponsPerUser =100;//单个用户 可获取此券上限(取值范围为[1,10000],不设置或者0为不限制)

                // The default is lowered only when the limit flag IsLimitReceiveTotal equals 1 and
                // LimitReceiveTotal is below 100. For example, 5 gives 5, while 150, or any value
                // with the flag off, keeps 100.
                if (conponInfo.IsLimitReceiveTotal == 1 && conponInfo.LimitReceiveTotal < 100)//单个用户 可获取此券上限

                {

                    request.StockSendRule.MaxCouponsPerUser = conponInfo.LimitReceiveTotal;

                }

                // Request number = client merchant id + local time to the second (yyyyMMddHHmmss)
                // + a random number from 1000 to 9998, because Random.Next excludes its upper
                // bound. The same pattern is used by the update, deactivate and mark-used helpers.
                request.OutRequestNumber = options.MerchantId + DateTime.Now.ToString("yyyyMMddHHmmss") + (new Random().Next(1000, 9999));

                // MERCHANT_API means the coupon codes themselves are supplied by merchant calls
                // and are not generated by WeChat.
                request.CouponCodeMode = "MERCHANT_API";//优惠券code生成方式,MERCHANT_API(商户接口传入)

                // 6--展示设置

                request.DisplayPattern = new CreateMarketingBusifavorStockRequest.Types.DisplayPattern();

                request.DisplayPattern.Description =bsinfo.Description;//批次描述

                request.DisplayPattern.BackgroundColor = bsinfo.BackgroundColor;//底色

                // The value is passed as stored in bsinfo.CouponImageUrl; this method does not
                // call the upload helper itself.
                request.DisplayPattern.MerchantLogoMediaUrl = bsinfo.CouponImageUrl;//logo图片(图片需通过图片上传接口上传并获取mediaUrl,然后配置值）

                //7--发送请求

                CreateMarketingBusifavorStockResponse response = await client.ExecuteCreateMarketingBusifavorStockAsync(request);

                if (response.IsSuccessful())

                {

                    result.status = 1;

                    result.code =  "000000";

                    // On success only the new StockId is returned in data, and callers need it for
                    // later update, deactivate and use calls.
                    result.data = response.StockId;

                    return result;

                }

                else

                {

                    result.status = 0;

                    result.code = "009901";

                    result.msg = string.Format("创建商家券失败,错误代码:{0},错误描述:{1}", response.ErrorCode, response.ErrorMessage);

                    LoggerHelper.Error(string.Format("微信商家券-创建商家券失败,错误代码:{0},错误描述:{1}", response.ErrorCode, response.ErrorMessage));

                    return result;

                }

            }

            catch (Exception ex)

            {

                result.status = 0;

                result.code = "009901";

                result.msg = string.Format("创建商家券异常,错误描述:{0}", ex.Message);

                LoggerHelper.Error(string.Format("微信商家券-创建商家券异常,错误描述:{0}", ex.Message),ex);

            }

            // Reached only after the catch, because both the success and the failure branches
            // return inside the try.
            return result;

        }

        #endregion



        #region 3--卡券事件通知回掉地址(只支持批量领券事件通知)

        /// <summary>

        /// 卡券事件通知回掉地址(只支持批量领券事件通知)

        /// </summary>

        /// <param name="setParam">证书设置对象</param>

        /// <returns></returns>

        public static async Task<ToResultJson> UpdateMarketingBusifavorCallbackAsync(WXMerchantSettingDto setParam)

        {

            ToResultJson result = new ToResultJson();

            try

            {

                //1--生命证书变量

                var certificateManager = new InMemoryCertificateManager();//证书对象



                //2--生命微信支付客户端对象

                WechatTenpayClientOptions options = new WechatTenpayClientOptions();

                options.MerchantId = setParam.BelongMerchantId;

                options.MerchantV3Secret = setParam.MerchantV3Secret;//APIV3（密钥）

                options.MerchantCertSerialNumber = setParam.MerchantCertSerialNumber;//模式证书序列号（）

                options.MerchantCertPrivateKey = setParam.MerchantCertPrivateKey;//商户证书秘钥（证书私钥字符串）

                options.CertificateManager = certificateManager;//证书

                var client = new WechatTenpayClient(options);



                //3--组合发送数据

                var request = new UpdateMarketingBusifavorCallbackRequest()

                {

                    MerchantId = setParam.MerchantId,

                    NotifyUrl = Configs.AppSettingsValue("WeChatDomain")+ "/api/BusifavorCallback/BusifavorCallbackHandle"

                };

                // The notify URL is the configured WeChatDomain app setting followed by the fixed
                // path /api/BusifavorCallback/BusifavorCallbackHandle. It is registered for
                // setParam.MerchantId, while the client is built with BelongMerchantId.
                UpdateMarketingBusifavorCallbackResponse response = await client.ExecuteUpdateMarketingBusifavorCallbackAsync(request);

                if (response.IsSuccessful())

                {

                    result.status = 1;

                    result.code = "000000";

                    return result;

                }

                else

                {

                    result.status = 0;

                    result.code = "009901";

                    result.msg = string.Format("设置商家券事件通知地址失败,错误代码:{0},错误描述:{1}", response.ErrorCode, response.ErrorMessage);

                    LoggerHelper.Error(string.Format("微信商家券-设置商家券事件通知地址失败,错误代码:{0},错误描述:{1}", response.ErrorCode, response.ErrorMessage));

                    return result;

                }

            }

            catch (Exception ex)

            {

                result.status = 0;

                result.code = "009901";

                result.msg = string.Format("设置商家券事件通知地址异常,错误描述:{0}", ex.Message);

                LoggerHelper.Error(string.Format("微信商家券-设置商家券事件通知地址异常,错误描述:{0}", ex.Message),ex);

                return result;

            }

        }

        #endregion



        #region 4--修改券批次信息

        /// <summary>

        /// 修改券批次信息

        /// </summary>

        /// <param name="bsinfo">微信卡券批量对象</param>

        /// <param name="setParam">证书设置对象</param>

        /// <returns></returns>

        public static async Task<ToResultJson> UpdateMarketingBusifavorStockAsync(WXBusifavorStocks bsinfo, WXMerchantSettingDto setParam)

        {

            ToResultJson result = new ToResultJson();

            try

            {

                // 1--证书对象

                var certificateManager = new InMemoryCertificateManager();

                // 2--证书信息

                WechatTenpayClientOptions options = new WechatTenpayClientOptions();

                options.MerchantId = setParam.BelongMerchantId;

                options.MerchantV3Secret = setParam.MerchantV3Secret;//APIV3（密钥）

                options.MerchantCertSerialNumber = setParam.MerchantCertSerialNumber;//模式证书序列号（）

                options.MerchantCertPrivateKey = setParam.MerchantCertPrivateKey;//商户证书秘钥（证书私钥字符串）

                options.CertificateManager = certificateManager;//证书

                // 3--实例化微信支付API客户端

                var client = new WechatTenpayClient(options);

                // 4--修改商户券API

                var request = new UpdateMarketingBusifavorStockRequest();

                // Only the goods name, description and background color are sent for the stock
                // identified by StockID. The logo, rules and quota set at creation are not part of
                // this request.
                request.StockId = bsinfo.StockID;

                request.GoodsName = bsinfo.GoodsName;//彩金金额显示

                // A fresh request number is built on every call, so a retry is sent under a new
                // number.
                request.OutRequestNumber = options.MerchantId + DateTime.Now.ToString("yyyyMMddHHmmss") + (new Random().Next(1000, 9999));

                // 5--展示设置

                request.DisplayPattern = new UpdateMarketingBusifavorStockRequest.Types.DisplayPattern();

                request.DisplayPattern.Description = bsinfo.Description;//批次描述

                request.DisplayPattern.BackgroundColor = bsinfo.BackgroundColor;//底色

                // 6--发送请求

                UpdateMarketingBusifavorStockResponse response = await client.ExecuteUpdateMarketingBusifavorStockAsync(request);

                if (response.IsSuccessful())

                {

                    result.status = 1;

                    result.code = "000000";

                    return result;

                }

                else

                {

                    result.status = 0;

                    result.code = "009901";

                    result.msg = string.Format("修改商家券基本信息失败,错误代码:{0},错误描述:{1}", response.ErrorCode, response.ErrorMessage);

                    LoggerHelper.Error(string.Format("微信商家券-修改商家券基本信息失败,错误代码:{0},错误描述:{1}", response.ErrorCode, response.ErrorMessage));

                    return result;

                }

            }

            catch (Exception ex)

            {

                result.status = 0;

                result.code = "009901";

                result.msg = string.Format("修改商家券基本信息异常,错误描述:{0}", ex.Message);

                LoggerHelper.Error(string.Format("微信商家券-修改商家券基本信息异常,错误描述:{0}", ex.Message),ex);

                return result;

            }

        }

        #endregion



        #region 5--使优惠券失效

        /// <summary>

        /// 使优惠券失效

        /// </summary>

        /// <param name="conponCode">券code</param>

        /// <param name="stockId">批次id</param>

        /// <param name="setParam">证书设置对象</param>

        /// <returns></returns>

        public static async Task<ToResultJson> DeactivateMarketingBusifavorCouponAsync(string conponCode, string stockId, WXMerchantSettingDto setParam)

        {

            ToResultJson result = new ToResultJson();

            try

            {

                // 1--证书对象

                var certificateManager = new InMemoryCertificateManager();

                // 2--证书信息

                WechatTenpayClientOptions options = new WechatTenpayClientOptions();

                options.MerchantId = setParam.BelongMerchantId;

                options.MerchantV3Secret = setParam.MerchantV3Secret;//APIV3（密钥）

                options.MerchantCertSerialNumber = setParam.MerchantCertSerialNumber;//模式证书序列号（）

                options.MerchantCertPrivateKey = setParam.MerchantCertPrivateKey;//商户证书秘钥（证书私钥字符串）

                options.CertificateManager = certificateManager;//证书

                // 3--实例化微信支付API客户端

                var client = new WechatTenpayClient(options);

                // 4--使券失效API

                var request = new DeactivateMarketingBusifavorCouponRequest();

                // The coupon is addressed by its code within the given stock; both values come
                // straight from the caller without checks.
                request.CouponCode = conponCode;

                request.StockId = stockId;

                request.OutRequestNumber = options.MerchantId + DateTime.Now.ToString("yyyyMMddHHmmss") + (new Random().Next(1000, 9999));

                // 5--发送请求

                DeactivateMarketingBusifavorCouponResponse response = await client.ExecuteDeactivateMarketingBusifavorCouponAsync(request);

                // Success returns no data; only status and code are filled.
                if (response.IsSuccessful())

                {

                    result.status = 1;

                    result.code = "000000";

                    return result;

                }

                else

                {

                    result.status = 0;

                    result.code = "009901";

                    result.msg = string.Format("使券失效失败,错误代码:{0},错误描述:{1}", response.ErrorCode, response.ErrorMessage);

                    LoggerHelper.Error(string.Format("微信商家券-使券失效失败,错误代码:{0},错误描述:{1}", response.ErrorCode, response.ErrorMessage));

                    return result;

                }

            }

            catch (Exception ex)

            {

                result.status = 0;

                result.code = "009901";

                result.msg = string.Format("使券失效失败异常,错误描述:{0}", ex.Message);

                LoggerHelper.Error(string.Format("微信商家券-使券失效失败异常,错误描述:{0}", ex.Message),ex);

                return result;

            }

        }

        #endregion



        #region 6--查询批次用户单张券

        /// <summary>

        /// 查询批次用户单张券

        /// </summary>

        /// <param name="conponCode">券code</param>

        /// <param name="appid">小程序appid</param>

        /// <param name="openid">认领用户openid</param>

        /// <param name="setParam">证书设置对象</param>

        /// <returns></returns>

        public static async Task<ToResultJson> GetMarketingBusifavorUserCouponByCouponCodeAsync(string conponCode, string appid, string openid, WXMerchantSettingDto setParam)

        {

            ToResultJson result = new ToResultJson();

            try

            {

                //1--生命证书变量

                var certificateManager = new InMemoryCertificateManager();//证书对象



                //2--生命微信支付客户端对象

                WechatTenpayClientOptions options = new WechatTenpayClientOptions();

                options.MerchantId = setParam.BelongMerchantId;

                options.MerchantV3Secret = setParam.MerchantV3Secret;//APIV3（密钥）

                options.MerchantCertSerialNumber = setParam.MerchantCertSerialNumber;//模式证书序列号（）

                options.MerchantCertPrivateKey = setParam.MerchantCertPrivateKey;//商户证书秘钥（证书私钥字符串）

                options.CertificateManager = certificateManager;//证书

                var client = new WechatTenpayClient(options);



                //3--组合发送数据

                GetMarketingBusifavorUserCouponByCouponCodeRequest request = new GetMarketingBusifavorUserCouponByCouponCodeRequest()

                {

                    CouponCode = conponCode,

                    AppId = appid,

                    OpenId = openid

                };

                // The client call is typed by var, and the whole response object is what gets
                // returned.
                var response = await client.ExecuteGetMarketingBusifavorUserCouponByCouponCodeAsync(request);

                if (response.IsSuccessful())

                {

                    result.status = 1;

                    result.code = "000000";

                    // Unlike upload and create, data here holds the full response object, so
                    // callers must cast it to read coupon fields.
                    result.data = response;

                    return result;

                }

                else

                {

                    result.status = 0;

                    result.code = "009901";

                    result.msg = string.Format("查询用户单张券详情失败,错误代码:{0},错误描述:{1}", response.ErrorCode, response.ErrorMessage);

                    LoggerHelper.Error(string.Format("微信商家券-查询用户单张券详情失败,错误代码:{0},错误描述:{1}", response.ErrorCode, response.ErrorMessage));

                    return result;

                }

            }

            catch (Exception ex)

            {

                result.status = 0;

                result.code = "009901";

                result.msg = string.Format("查询用户单张券详情异常,错误描述:{0}", ex.Message);

                LoggerHelper.Error(string.Format("微信商家券-查询用户单张券详情异常,错误描述:{0}", ex.Message),ex);

                return result;

            }

        }

        #endregion



        #region 7--核销用户券

        /// <summary>

        /// 核销用户券

        /// </summary>

        /// <param name="conponCode">券code</param>

        /// <param name="stockId">批次id</param>

        /// <param name="appid">小程序appid</param>

        /// <param name="openid">认领用户openid</param>

        /// <param name="setParam">证书设置对象</param>

        /// <returns></returns>

        public static async Task<ToResultJson> SetMarketingBusifavorCouponUsedAsync(string conponCode, string stockId, string appid, string openid, WXMerchantSettingDto setParam)

        {

            ToResultJson result = new ToResultJson();

            try

            {

                // 1--证书对象

                var certificateManager = new InMemoryCertificateManager();

                // 2--证书信息

                WechatTenpayClientOptions options = new WechatTenpayClientOptions();

                options.MerchantId = setParam.BelongMerchantId;

                options.MerchantV3Secret = setParam.MerchantV3Secret;//APIV3（密钥）

                options.MerchantCertSerialNumber = setParam.MerchantCertSerialNumber;//模式证书序列号（）

                options.MerchantCertPrivateKey = setParam.MerchantCertPrivateKey;//商户证书秘钥（证书私钥字符串）

                options.CertificateManager = certificateManager;//证书

                // 3--实例化微信支付API客户端

                var client = new WechatTenpayClient(options);

                // 4--核销用户券API

                var request = new SetMarketingBusifavorCouponUsedRequest();

                request.CouponCode = conponCode;

                request.StockId = stockId;

                request.AppId = appid;

                request.OpenId = openid;

                // The use time sent is the server's current local time at the moment of the call,
                // not a time supplied by the caller.
                request.UseTime = new DateTimeOffset(DateTime.Now);

                // Built the same way as the other request numbers, but sent in the
                // UseOutRequestNumber field used by the mark-used API.
                request.UseOutRequestNumber = options.MerchantId + DateTime.Now.ToString("yyyyMMddHHmmss") + (new Random().Next(1000, 9999));

                // 5--发送请求

                SetMarketingBusifavorCouponUsedResponse response = await client.ExecuteSetMarketingBusifavorCouponUsedAsync(request);

                if (response.IsSuccessful())

                {

                    result.status = 1;

                    result.code = "000000";

                    // The full response object is returned in data, as in the single-coupon query.
                    result.data = response;

                    return result;

                }

                else

                {

                    result.status = 0;

                    result.code = "009901";

                    result.msg = string.Format("核销用户券失败,错误代码:{0},错误描述:{1}", response.ErrorCode, response.ErrorMessage);

                    LoggerHelper.Error(string.Format("微信商家券-核销用户券失败,错误代码:{0},错误描述:{1}", response.ErrorCode, response.ErrorMessage));

                    return result;

                }

            }

            catch (Exception ex)

            {

                result.status = 0;

                result.code = "009901";

                result.msg = string.Format("核销用户券异常,错误描述:{0}", ex.Message);

                LoggerHelper.Error(string.Format("微信商家券-核销用户券异常,错误描述:{0}", ex.Message),ex);

                return result;

            }

        }

        #endregion



        #region 公共方法

        #region 卡券HMAC字符串返回

        /// <summary>

        /// 查询用户H5海报领券；

        /// </summary>

        /// <param name="model">卡券表的字段</param>

        /// <param name="setParam">商户配置信息</param>

        /// <returns></returns>

        public static string FindHmacSignTempStr(ReceiveBusifavorCouponStockIDDto model,WXMerchantSettingDto setParam)

        {

            // Iteration follows the key order of the dictionary returned by
            // ObjectHelper.GetPropertiesAsc, and that order decides the signed string. The values
            // must be strings, since they go to string.IsNullOrEmpty.
            var strSortDict = ObjectHelper.GetPropertiesAsc(model);//根据参数自增排序Key

            //拼接字符串

            var strList = new List<string>();

            foreach (var key in strSortDict.Keys)

            {

                // Null or empty properties are left out of the string entirely. For example, a=1,
                // b="", c=3 yields "a=1&c=3" before the key is appended.
                if (!string.IsNullOrEmpty(strSortDict[key]))

                {

                    strList.Add(string.Format("{0}={1}", key, strSortDict[key]));

                }

            }

            // The v2 secret is appended last as "key=…", after the sorted fields, so the example
            // becomes "a=1&c=3&key=<secret>".
            strList.Add(string.Format("{0}={1}", "key", setParam.MerchantV2Secret));



            // The joined string is HMAC-SHA256 hashed with the same v2 secret as the key, and the
            // lowercase hex from ToHexString is uppercased, giving 64 uppercase hex characters.
            return HmacSHA256(string.Join("&", strList.ToArray()), setParam.MerchantV2Secret).ToUpper();

        }



        /// <summary>

        /// HmacSHA256算法

        /// </summary>

        /// <param name="secret">原始字符串</param>

        /// <param name="signKey">商户密钥</param>

        /// <returns></returns>

        private static string HmacSHA256(string secret, string signKey)

        {

            string sign = string.Empty;

            // Here the first parameter, named secret, is the message being signed, and signKey is
            // the HMAC key; both are UTF-8 encoded. A null argument throws, and this method does
            // not catch it.
            using (HMACSHA256 hmac256 = new HMACSHA256(Encoding.UTF8.GetBytes(signKey)))

            {

                // ComputeHash returns 32 bytes for SHA-256, which ToHexString turns into 64
                // characters.
                sign = ToHexString(hmac256.ComputeHash(Encoding.UTF8.GetBytes(secret)));

            }

            return sign;

        }



        /// <summary>
        /// Encodes each byte as two lowercase hex digits, so byte 10 gives "0a" and byte 255 gives
        /// "ff". A null array returns an empty string, not an exception.
        /// </summary>
        public static string ToHexString(byte[] bytes)

        {

            string hexString = string.Empty;

            if (bytes != null)

            {

                StringBuilder strB = new StringBuilder();

                foreach (byte b in bytes)

                {

                    // The x2 format pads single-digit values with a leading zero, so every byte
                    // always takes exactly two characters.
                    strB.AppendFormat("{0:x2}", b);

                }

                hexString = strB.ToString();

            }

            return hexString;

        }

        #endregion

        #endregion

    }

}
