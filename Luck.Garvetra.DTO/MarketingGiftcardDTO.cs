/*
 * Carries gift card data for create and edit, state changes, list output, and card detail with its
 * goods. Each type is a plain property bag with no checks, so codes, counts, IDs and times are
 * stored exactly as set. Codes appear both as the Int64 InitialCode and as the strings
 * InitialCodeStr and GiftNoStr, and shop, goods and member-level selections are each held as one
 * string.
 */
using System;
using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Gift card settings as entered. ExtractType, ExtractBatchNum, OnceExtractGoodsNum and
    /// BatchExtractIntervalDays are independent ints with no link enforced between them.
    /// </summary>
    public class MarketingGiftcardInputDto
    {
        /// <summary>
        /// 唯一ID
        /// </summary>
        public string Id { get; set; }

        public string GiftCardName { get; set; }

        public int GiftCardType { get; set; }

        public int EncodingRule { get; set; }

        public int CodeNumber { get; set; }

        /// <summary>
        /// InitialCode is an Int64, so a code containing letters or leading zeros fits only in
        /// InitialCodeStr below.
        /// </summary>
        public Int64 InitialCode { get; set; }

        public decimal GiftCardAmount { get; set; }

        public int ActivationLimit { get; set; }

        public string MemLevelIDs { get; set; }

        public string GiftCardRemark { get; set; }

        public int GiftCardState { get; set; }

        public long StartTime { get; set; }

        public long EndTime { get; set; }

        public string Images { get; set; }
        /// <summary>
        /// 起始编码 ，字母、数字组合
        /// </summary>
        public string InitialCodeStr { get; set; }
        /// <summary>
        /// /数字编号递增起始为
        /// </summary>
        public string GiftNoStr { get; set; }

        public string DeliveryMethod { get; set; }

        /// <summary>
        /// ShopIds and GoodsIds are single strings; this type does not split or check them.
        /// </summary>
        public string ShopIds { get; set; }

        public string GoodsIds { get; set; }

        public int GetQuanity { get; set; }

        public int IsSankeGet { get; set; }

        public int ExtractType { get; set; }

        public int ExtractBatchNum { get; set; }

        public int OnceExtractGoodsNum { get; set; }

        public int BatchExtractIntervalDays { get; set; }
    }

    /// <summary>
    /// State change request. IsOpenGiftCardCode uses the 0/1 values listed on it, but any other int
    /// is accepted as set.
    /// </summary>
    public class MarketingGiftcardStateDto
    {
        public string Id { get; set; }

        public int GiftCardState { get; set; }
        /// <summary>
        /// 礼品卡转赠功能是否开启，0=不开启，1=开启
        /// </summary>
        public int IsOpenGiftCardCode { get; set; }
    }

    /// <summary>
    /// List row that adds CreateTime and the generated-card count ActivationNum to the input
    /// fields, without the image, delivery, goods and extract settings.
    /// </summary>
    public class MarketingGiftcardOutputDto
    {
        public string Id { get; set; }

        public string GiftCardName { get; set; }

        public int GiftCardType { get; set; }

        public int EncodingRule { get; set; }

        public int CodeNumber { get; set; }
        /// <summary>
        /// ///生成的礼品卡数量
        /// </summary>
        public int ActivationNum { get; set; }

        public Int64 InitialCode { get; set; }

        public string InitialCodeStr { get; set; }

        public decimal GiftCardAmount { get; set; }

        public int ActivationLimit { get; set; }

        public string MemLevelIDs { get; set; }

        public string GiftCardRemark { get; set; }

        public int GiftCardState { get; set; }

        public long StartTime { get; set; }

        public long EndTime { get; set; }

        public long CreateTime { get; set; }

        public string GiftNoStr { get; set; }
    }


    /// <summary>
    /// Detail of one gift card with its log ID, delivery settings, an ImageDomain string beside
    /// Images, and a GoodsInfos list.
    /// </summary>
    public class MarketingGiftCardInfoDto
    {
        /// <summary>
        /// 礼品卡ID
        /// </summary>
        public string GiftCardID { get; set; }

        public string GiftCardLogID { get; set; }
        /// <summary>
        /// 礼品卡号
        /// </summary>
        public string GiftCardCode { get; set; }
        /// <summary>
        /// 礼品卡名称
        /// </summary>
        public string GiftCardName { get; set; }
        /// <summary>
        /// 礼品卡类型
        /// </summary>
        public int GiftCardType { get; set; }
        /// <summary>
        /// 礼品卡金额
        /// </summary>
        public decimal GiftCardAmount { get; set; }
        /// <summary>
        /// 礼品卡说明
        /// </summary>
        public string GiftCardRemark { get; set; }

        public string Images { get; set; }

        public string DeliveryMethod { get; set; }

        public string ShopIds { get; set; }

        public string GoodsIds { get; set; }

        public int GetQuanity { get; set; }

        public int IsSankeGet { get; set; }

        public string ImageDomain { get; set; }

        public List<MarketingGiftCardInfoGoodsInfosDto> GoodsInfos { get; set; }

    }

    /// <summary>
    /// One goods line with its quantity as an int; GoodsType values are not listed here.
    /// </summary>
    public class MarketingGiftCardInfoGoodsInfoDto
    {
        public string GoodsId { get; set; }

        public string GoodsName { get; set; }

        public string GoodsCode { get; set; }

        public int GoodsType { get; set; }

        public int Quanity { get; set; }
    }
}
