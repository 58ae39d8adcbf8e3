/*
 * Defines card coupon shapes and category template lookups. WxCardTicketInputDto holds a coupon's
 * display fields with its timestamps and ids, and WxCardTicketBaseDto keeps just Id and title.
 * WxCardTicketVolumeDto holds a coupon's discount, validity and limit settings.
 * CategoryTemplateCustomFiled groups CategoryTemplateCustomFiledInfo entries under a temp_key.
 */
using Luck.Server.DTO;

using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    public class WxCardTicketInputDto
    {
        public string Id { get; set; }

        /// <summary>
        /// Image and list values such as logo_url and icon_url_list are plain strings; ulogo_url
        /// and uicon_url_list further down are separate properties.
        /// </summary>
        public string logo_url { get; set; }
        public string code_type { get; set; }

        public string brand_name { get; set; }
        public string title { get; set; }

        public string color { get; set; }
        public string notice { get; set; }
        public string description { get; set; }
        public string icon_url_list { get; set; }
        public string business_service { get; set; }
        public string service_phone { get; set; }
        public string custom_url_name { get; set; }
        public string custom_url_sub_title { get; set; }
        public string custom_url { get; set; }
        public string promotion_url_name { get; set; }
        public string promotion_url_sub_title { get; set; }
        public string promotion_url { get; set; }
        /// <summary>
        /// 卡券表中的是否可以转增字段
        /// </summary>
        public int can_give_friend { get; set; }
        /// <summary>
        /// CreateTime and UpdateTime are long values, and IsDelete is an int kept on the object
        /// itself.
        /// </summary>
        public long CreateTime { get; set; }
        public string MasterId { get; set; }
        public long UpdateTime { get; set; }
        public int IsDelete { get; set; }
        public string VolumeID { get; set; }
        public int CompID { get; set; }
        public string card_id { get; set; }
        public string QrCodeAddress { get; set; }
        public string ShopID { get; set; }
        public string ulogo_url { get; set; }
        public string uicon_url_list { get; set; }
        public string Abstract { get; set; }
        public string ShopName { get; set; }
    }

    public class WxCardTicketBaseDto
    {
        public string Id { get; set; }
        public string title { get; set; }
    }

    /// <summary>
    /// 口碑券绑定优惠券
    /// </summary>
    public class WxCardTicketBindingConponDto
    {
        /// <summary>
        /// Holds a subset of WxCardTicketVolumeDto's discount and validity fields, with VolumeTitle
        /// where the volume shape uses Title.
        /// </summary>
        public int Category { get; set; }
        public string VolumeTitle { get; set; }
        public decimal DiscountValue { get; set; }
        public int ValidType { get; set; }
        public long ValidStartTime { get; set; }
        public long ValidEndTime { get; set; }
        public int ValidDays { get; set; }
    }

    public class WxCardTicketVolumeDto
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public int Category { get; set; }
        public int Quota { get; set; }
        public int UseType { get; set; }
        public decimal WithUseAmount { get; set; }
        public int DiscountWay { get; set; }
        public decimal DiscountValue { get; set; }
        public decimal DiscountStartValue { get; set; }
        public decimal DiscountEndValue { get; set; }
        public string DiscountGoodsCode { get; set; }
        /// <summary>
        /// Validity is carried both as a start and end pair and as ValidDays; both sit on the
        /// object whatever ValidType holds.
        /// </summary>
        public int ValidType { get; set; }
        public long ValidStartTime { get; set; }
        public long ValidEndTime { get; set; }
        public int ValidDays { get; set; }
        public int ReceiveMode { get; set; }
        public decimal ReceiveCost { get; set; }
        /// <summary>
        /// Each limit comes as an int switch followed by its amounts: IsLimitReceiveTotal with
        /// LimitReceiveTotal, IsLimitUse with LimitUseDays and LimitUseCount, and IsLimitReceive
        /// with LimitReceiveDays and LimitReceiveCount.
        /// </summary>
        public int IsLimitReceiveTotal { get; set; }
        public int LimitReceiveTotal { get; set; }
        public int IsLimitUse { get; set; }
        public int LimitUseDays { get; set; }
        public int LimitUseCount { get; set; }
        public int IsLimitReceive { get; set; }
        public int LimitReceiveDays { get; set; }
        public int LimitReceiveCount { get; set; }
        /// <summary>
        /// LimitGoods and LimitShop are single strings, each paired with an int way value.
        /// </summary>
        public int LimitGoodsWay { get; set; }
        public string LimitGoods { get; set; }
        public int LimitShopWay { get; set; }
        public string LimitShop { get; set; }
        public int IsAllowManyTimesUse { get; set; }
        public int IsAllowWechatShow { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// SendCount and UsedCount are plain ints, with no check that UsedCount stays at or below
        /// SendCount.
        /// </summary>
        public int SendCount { get; set; }
        public int UsedCount { get; set; }
        public string ShopID { get; set; }
    }

    public class BaseCategoryTemplateDto
    {
        public string temp_key { get; set; }
        public string temp_name { get; set; }
        public int sort { get; set; }
    }

    public class CategoryTemplateCustomFiled
    {
        public string temp_key { get; set; }
        /// <summary>
        /// Each CategoryTemplateCustomFiledInfo also carries its own temp_key; nothing in these
        /// types keeps it equal to the parent's.
        /// </summary>
        public List<CategoryTemplateCustomFiledInfo> TemplateCustomFiledList { get; set; }
    }

    public class CategoryTemplateCustomFiledInfo
    {
        public string temp_key { get; set; }
        public string wild_card { get; set; }
        public string type { get; set; }
    }
}
