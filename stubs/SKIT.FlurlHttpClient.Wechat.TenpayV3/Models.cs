// Stand-in for SKIT.FlurlHttpClient.Wechat.TenpayV3 (not served): the busifavor requests and answers
// the code uses, with the JSON field names of the WeChat Pay v3 API. Unset (null) fields are left
// out of the body; fields that go in the URL path are not in the body.
using System;
using Newtonsoft.Json;

namespace SKIT.FlurlHttpClient.Wechat.TenpayV3.Models
{
    public class UploadMarketingMediaImageRequest : WechatTenpayRequest
    {
        [JsonIgnore]
        public byte[] FileBytes { get; set; }
    }

    public class UploadMarketingMediaImageResponse : WechatTenpayResponse
    {
        [JsonProperty("media_url")]
        public string MediaUrl { get; set; }
    }

    public class CreateMarketingBusifavorStockRequest : WechatTenpayRequest
    {
        public static class Types
        {
            public class CouponUseRule
            {
                public static class Types
                {
                    public class CouponAvailableTime
                    {
                        [JsonProperty("available_begin_time")]
                        public DateTimeOffset? AvailableBeginTime { get; set; }

                        [JsonProperty("available_end_time")]
                        public DateTimeOffset? AvailableEndTime { get; set; }

                        [JsonProperty("available_day_after_receive")]
                        public int? AvailableDaysAfterReceive { get; set; }

                        [JsonProperty("wait_days_after_receive")]
                        public int? WaitDaysAfterReceive { get; set; }
                    }

                    public class NormalCoupon
                    {
                        [JsonProperty("discount_amount")]
                        public int? DiscountAmount { get; set; }

                        [JsonProperty("transaction_minimum")]
                        public int? TransactionMinimum { get; set; }
                    }

                    public class DiscountCoupon
                    {
                        [JsonProperty("discount_percent")]
                        public int? DiscountPercent { get; set; }

                        [JsonProperty("transaction_minimum")]
                        public int? TransactionMinimum { get; set; }
                    }

                    public class ExchangeCoupon
                    {
                        [JsonProperty("exchange_price")]
                        public int? ExchangePrice { get; set; }

                        [JsonProperty("transaction_minimum")]
                        public int? TransactionMinimum { get; set; }
                    }
                }

                [JsonProperty("coupon_available_time")]
                public Types.CouponAvailableTime CouponAvailableTime { get; set; }

                [JsonProperty("fixed_normal_coupon")]
                public Types.NormalCoupon NormalCoupon { get; set; }

                [JsonProperty("discount_coupon")]
                public Types.DiscountCoupon DiscountCoupon { get; set; }

                [JsonProperty("exchange_coupon")]
                public Types.ExchangeCoupon ExchangeCoupon { get; set; }

                [JsonProperty("use_method")]
                public string UseMethod { get; set; }
            }

            public class StockSendRule
            {
                [JsonProperty("max_coupons")]
                public int? MaxCoupons { get; set; }

                [JsonProperty("max_coupons_per_user")]
                public int? MaxCouponsPerUser { get; set; }
            }

            public class DisplayPattern
            {
                [JsonProperty("description")]
                public string Description { get; set; }

                [JsonProperty("merchant_logo_url")]
                public string MerchantLogoMediaUrl { get; set; }

                [JsonProperty("background_color")]
                public string BackgroundColor { get; set; }
            }
        }

        [JsonProperty("stock_name")]
        public string StockName { get; set; }

        [JsonProperty("belong_merchant")]
        public string BelongMerchantId { get; set; }

        [JsonProperty("goods_name")]
        public string GoodsName { get; set; }

        [JsonProperty("stock_type")]
        public string StockType { get; set; }

        [JsonProperty("coupon_use_rule")]
        public Types.CouponUseRule CouponUseRule { get; set; }

        [JsonProperty("stock_send_rule")]
        public Types.StockSendRule StockSendRule { get; set; }

        [JsonProperty("out_request_no")]
        public string OutRequestNumber { get; set; }

        [JsonProperty("coupon_code_mode")]
        public string CouponCodeMode { get; set; }

        [JsonProperty("display_pattern_info")]
        public Types.DisplayPattern DisplayPattern { get; set; }
    }

    public class CreateMarketingBusifavorStockResponse : WechatTenpayResponse
    {
        [JsonProperty("stock_id")]
        public string StockId { get; set; }
    }

    public class UpdateMarketingBusifavorCallbackRequest : WechatTenpayRequest
    {
        [JsonProperty("mchid")]
        public string MerchantId { get; set; }

        [JsonProperty("notify_url")]
        public string NotifyUrl { get; set; }
    }

    public class UpdateMarketingBusifavorCallbackResponse : WechatTenpayResponse
    {
    }

    public class UpdateMarketingBusifavorStockRequest : WechatTenpayRequest
    {
        public static class Types
        {
            public class DisplayPattern
            {
                [JsonProperty("description")]
                public string Description { get; set; }

                [JsonProperty("background_color")]
                public string BackgroundColor { get; set; }
            }
        }

        [JsonIgnore]
        public string StockId { get; set; }

        /// <summary>
        /// In this stub the update can carry only the goods name, the request number and two
        /// display fields. The library's request also covers the other fields the PATCH endpoint
        /// accepts, such as the stock name, the use rule and the send rule.
        /// </summary>
        [JsonProperty("goods_name")]
        public string GoodsName { get; set; }

        [JsonProperty("out_request_no")]
        public string OutRequestNumber { get; set; }

        [JsonProperty("display_pattern_info")]
        public Types.DisplayPattern DisplayPattern { get; set; }
    }

    public class UpdateMarketingBusifavorStockResponse : WechatTenpayResponse
    {
    }

    public class DeactivateMarketingBusifavorCouponRequest : WechatTenpayRequest
    {
        [JsonProperty("coupon_code")]
        public string CouponCode { get; set; }

        [JsonProperty("stock_id")]
        public string StockId { get; set; }

        [JsonProperty("out_request_no")]
        public string OutRequestNumber { get; set; }
    }

    public class DeactivateMarketingBusifavorCouponResponse : WechatTenpayResponse
    {
    }

    public class GetMarketingBusifavorUserCouponByCouponCodeRequest : WechatTenpayRequest
    {
        [JsonIgnore]
        public string CouponCode { get; set; }

        [JsonIgnore]
        public string AppId { get; set; }

        [JsonIgnore]
        public string OpenId { get; set; }
    }

    /// <summary>The coupon as the API answers it; the code hands the whole answer to its caller.</summary>
    public class GetMarketingBusifavorUserCouponByCouponCodeResponse : WechatTenpayResponse
    {
        /// <summary>
        /// This stub reads only these fields of the coupon. The library's model of this answer also
        /// holds the other fields the API returns, such as the owning merchant, the use rule and
        /// the display pattern, so the caller gets none of them here.
        /// </summary>
        [JsonProperty("stock_id")]
        public string StockId { get; set; }

        [JsonProperty("coupon_code")]
        public string CouponCode { get; set; }

        [JsonProperty("stock_name")]
        public string StockName { get; set; }

        [JsonProperty("coupon_state")]
        public string CouponState { get; set; }

        [JsonProperty("available_start_time")]
        public DateTimeOffset? AvailableStartTime { get; set; }

        [JsonProperty("expire_time")]
        public DateTimeOffset? ExpireTime { get; set; }

        [JsonProperty("receive_time")]
        public DateTimeOffset? ReceiveTime { get; set; }

        [JsonProperty("use_time")]
        public DateTimeOffset? UseTime { get; set; }
    }

    public class SetMarketingBusifavorCouponUsedRequest : WechatTenpayRequest
    {
        [JsonProperty("coupon_code")]
        public string CouponCode { get; set; }

        [JsonProperty("stock_id")]
        public string StockId { get; set; }

        [JsonProperty("appid")]
        public string AppId { get; set; }

        [JsonProperty("use_time")]
        public DateTimeOffset? UseTime { get; set; }

        [JsonProperty("use_request_no")]
        public string UseOutRequestNumber { get; set; }

        [JsonProperty("openid")]
        public string OpenId { get; set; }
    }

    /// <summary>The code hands the whole answer to its caller.</summary>
    public class SetMarketingBusifavorCouponUsedResponse : WechatTenpayResponse
    {
        [JsonProperty("stock_id")]
        public string StockId { get; set; }

        [JsonProperty("openid")]
        public string OpenId { get; set; }

        [JsonProperty("wechatpay_use_time")]
        public DateTimeOffset? UseTime { get; set; }
    }
}
