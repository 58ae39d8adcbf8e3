using Luck.Common.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain.Entities;
using System.Collections.Generic;
using System.ComponentModel;
using Luck.Server.DTO;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// One goods line shown for a gift card. Quanity is a whole-number count here, while the
    /// write-off and gift shapes below carry it as decimal, so values copied between them may need
    /// converting.
    /// </summary>
    public class MarketingGiftCardInfoGoodsInfosDto
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsId { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 商品图片
        /// </summary>
        public string GoodsImage { get; set; }
        /// <summary>
        /// 商品描述
        /// </summary>
        public string GoodsDesc { get; set; }
        /// <summary>
        /// 商品价格
        /// </summary>
        public decimal GoodsPrice { get; set; }
        /// <summary>
        /// 商品数量
        /// </summary>
        public int Quanity { get; set; }
    }
    /// <summary>
    /// Input for redeeming a gift card record against a delivery address. GoodsIds arrives as one
    /// comma-separated string, not a list. It must be split before use, and an empty string means
    /// no goods were chosen.
    /// </summary>
    public class MarketingGiftCardInfoInputDto
    {
        /// <summary>
        /// Member who redeems the card. It carries no summary, unlike its siblings, and sits
        /// alongside GiftCardLogID, which identifies the card record being used.
        /// </summary>
        public string MemID { get; set; }
        /// <summary>
        /// 礼品卡记录ID
        /// </summary>
        public string GiftCardLogID { get; set; }
        /// <summary>
        /// 收货人
        /// </summary>
        public string ConsigneeName { get; set; }
        /// <summary>
        /// 联系电话
        /// </summary>
        public string ConsigneeMobile { get; set; }
        /// <summary>
        /// 省
        /// </summary>
        public string Province { get; set; }
        /// <summary>
        /// 市
        /// </summary>
        public string City { get; set; }
        /// <summary>
        /// 区
        /// </summary>
        public string Area { get; set; }
        /// <summary>
        /// 详细地址
        /// </summary>
        public string ConsigneeAddress { get; set; }
        /// <summary>
        /// 兑换商品(多个用逗号隔开)
        /// </summary>
        public string GoodsIds { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopIds { get; set; }
    }
    /// <summary>
    /// Full write-off request. LogisticsType 1 means the address fields (Province, City, Area,
    /// AreaCode, ConsigneeAddress) and Freight apply. LogisticsType 2 means store pickup, where
    /// ShopID applies instead. Nothing here enforces either pairing.
    /// </summary>
    public class ExchangeGiftCardWriteOffInputDto
    {        
        /// <summary>
        /// 兑换人
        /// </summary>
        public string MemID { get; set; }
        /// <summary>
        /// 兑换码
        /// </summary>
        public string GiftCardLogID { get; set; }
        /// <summary>
        /// 物流方式：1：物流寄送2：到店自提
        /// </summary>
        public int LogisticsType { get; set; }
        /// <summary>
        /// 收货人姓名
        /// </summary>
        public string ConsigneeName { get; set; }
        /// <summary>
        /// 收货人电话
        /// </summary>
        public string ConsigneeMobile { get; set; }
        /// <summary>
        /// 省
        /// </summary>
        public string Province { get; set; }
        /// <summary>
        /// 市
        /// </summary>
        public string City { get; set; }
        /// <summary>
        /// 区
        /// </summary>
        public string Area { get; set; }
        /// <summary>
        /// 区划代码
        /// </summary>
        public string AreaCode { get; set; }
        /// <summary>
        /// 详细地址
        /// </summary>
        public string ConsigneeAddress { get; set; }
        /// <summary>
        /// 运费
        /// </summary>
        public decimal Freight { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 来源:1:扫码兑换2：第三方兑换
        /// </summary>
        public int Source { get; set; }
        /// <summary>
        /// 付款码
        /// </summary>
        public string PaymentCode { get; set; }
        /// <summary>
        /// 订单号
        /// </summary>
        public string OutTradeNo { get; set; }
        /// <summary>
        /// 第三方OPENID
        /// </summary>
        public string OpenID { get; set; }
        /// <summary>
        /// 订单类型:
        /// </summary>
        public int OrderType { get; set; }
        /// <summary>
        /// 交易时间，时间戳
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// Goods taken in this write-off. Each entry's Quanity is decimal, so fractional amounts
        /// can pass through this shape. Null and empty lists are both possible, since nothing
        /// initialises it.
        /// </summary>
        public List<ExchangeGiftCardWriteOffGiftInputDto> GiftList { get; set; }
    }
    /// <summary>
    /// One goods line inside a write-off request. GoodsType 1 is physical goods and 2 is a card or
    /// coupon, following the write-off shapes below.
    /// </summary>
    public class ExchangeGiftCardWriteOffGiftInputDto
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 商品条码
        /// </summary>
        public string GoodsCode { get; set; }        
        /// <summary>
        /// 商品类型：1：实物2：卡劵
        /// </summary>
        public int GoodsType { get; set; }
        /// <summary>
        /// 兑换数量
        /// </summary>
        public decimal Quanity { get; set; }
    }
    /// <summary>
    /// Minimal id-and-name pair for choosing a gift card in a selection list.
    /// </summary>
    public class MarketingGiftCardSelDto
    {
        /// <summary>
        /// 礼品卡ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Display name shown next to Id in the selection list.
        /// </summary>
        public string GiftCardName { get; set; }
    }
    /// <summary>
    /// Gift card output extended with its code sections. GiftNo is a string start number and
    /// GiftNoLen is its length. For example, GiftNo "1" with GiftNoLen 6 is meant to describe
    /// numbers that fill six characters.
    /// </summary>
    public class GiftCardSectionDto : MarketingGiftcardOutputDto
    {
        /// <summary>
        /// 礼品卡卡密信息
        /// </summary>
        public List<MarketingGiftcardSection> SectionList { get; set; }
        /// <summary>
        /// 起始编号
        /// </summary>
        public string GiftNo { get; set; }
        /// <summary>
        /// 礼品卡长度
        /// </summary>
        public int GiftNoLen { get; set; }
    }
    /// <summary>
    /// Enables or disables a single code section. State 0 is normal and 1 is disabled. The int
    /// accepts other values unchecked.
    /// </summary>
    public class SectionStateDto
    {
        /// <summary>
        /// 卡密区块ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 卡密区块状态 0 正常 1 禁用
        /// </summary>
        public int State { get; set; }
    }
    /// <summary>
    /// Goods attached to a gift card definition. Its field set matches
    /// ExchangeGiftCardWriteOffGiftInputDto, except that GoodsId uses different casing.
    /// </summary>
    public class MarketingGiftCardGiftDto
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsId { get; set; }
        /// <summary>
        /// 品名
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 商品条码
        /// </summary>
        public string GoodsCode { get; set; }        
        /// <summary>
        /// 商品类型1实物2卡劵
        /// </summary>
        public int GoodsType { get; set; }
        /// <summary>
        /// 商品数量
        /// </summary>
        public decimal Quanity { get; set; }
    }
    /// <summary>
    /// Freight template option offered to a gift card. ServiceArea is a single free-form string.
    /// </summary>
    public class MarketingGiftCardFreightTemplateDto
    {
        /// <summary>
        /// 运费模板ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 模板名称
        /// </summary>
        public string TemplateName { get; set; }
        /// <summary>
        /// 服务区域
        /// </summary>
        public string ServiceArea { get; set; }
    }
    /// <summary>
    /// One generated redemption code and the card it belongs to. GiftNo is an int, while GiftNoNew
    /// is the string card number. GiftCardLogState is the usage state (1, 2 or 3), and
    /// GiftCardState is the enable flag (0 or 1). The two must not be swapped.
    /// </summary>
    public class MarketingGiftCardLogDto
    {
        /// <summary>
        /// 礼品卡日志ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 礼品卡兑换码
        /// </summary>
        public string GiftCardCode { get; set; }
        /// <summary>
        /// 礼品卡名称
        /// </summary>
        public string GiftCardName { get; set; }
        /// <summary>
        /// 商品卡类型 1：现金券 2：礼金券 3：礼品卡
        /// </summary>
        public int GiftCardType { get; set; }
        /// <summary>
        /// 状态1：待使用2已使用3已过期
        /// </summary>
        public int GiftCardLogState { get; set; }
        /// <summary>
        /// 礼品卡状态0正常1禁用/
        /// </summary>
        public int GiftCardState { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 礼品卡面值
        /// </summary>
        public decimal GiftCardAmount { get; set; }
        /// <summary>
        /// 礼品卡编号
        /// </summary>
        public int GiftNo { get; set; }
        /// <summary>
        /// 礼品卡卡号
        /// </summary>
        public string GiftNoNew { get; set; }
        /// <summary>
        /// 生成数量
        /// </summary>
        public int GetQuanity { get; set; }
        /// <summary>
        /// 归属渠道商
        /// </summary>
        public string Channel { get; set; }
        /// <summary>
        /// 领取方式0：手动1：自动领取2：扣费领取
        /// </summary>
        public int ExtractType { get; set; }
        /// <summary>
        /// 生成时间
        /// </summary>
        public long CreateTime { get; set; }
    }
    /// <summary>
    /// Summary row for a code that has been written off. WriteOffTime is a long timestamp, like the
    /// other time fields in this file.
    /// </summary>
    public class MarketingWriteOffGiftCardLogDto
    {
        /// <summary>
        /// 核销ID
        /// </summary>
        public string GiftCardLogID { get; set; }
        /// <summary>
        /// 礼品卡兑换码
        /// </summary>
        public string GiftCardCode { get; set; }
        /// <summary>
        /// 礼品卡名称
        /// </summary>
        public string GiftCardName { get; set; }
        /// <summary>
        /// 礼品卡面值
        /// </summary>
        public decimal GiftCardAmount { get; set; }
        /// <summary>
        /// 核销时间
        /// </summary>
        public long WriteOffTime { get; set; }
    }
    /// <summary>
    /// Detailed write-off record, including shipping and pickup data. Here GiftCardState carries
    /// the usage states 1, 2 and 3, not the 0 and 1 enable flag. GetQuanity is decimal here, but
    /// int in MarketingGiftCardLogDto.
    /// </summary>
    public class MarketingWriteOffGiftCardLogDetailDto
    {
        /// <summary>
        /// 核销ID
        /// </summary>
        public string WriteOffID { get; set; }
        /// <summary>
        /// 礼品卡类型 1：现金券 2：礼金券 3：礼品卡
        /// </summary>
        public int GiftCardType { get; set; }
        /// <summary>
        /// 礼品卡兑换码
        /// </summary>
        public string GiftCardCode { get; set; }
        /// <summary>
        /// 礼品卡名称
        /// </summary>
        public string GiftCardName { get; set; }
        /// <summary>
        /// 礼品卡面值
        /// </summary>
        public decimal GiftCardAmount { get; set; }
        /// <summary>
        /// 生成数量
        /// </summary>
        public decimal GetQuanity { get; set; }
        /// <summary>
        /// 核销时间
        /// </summary>
        public long WriteOffTime { get; set; }
        /// <summary>
        /// 收货人
        /// </summary>
        public string ConsigneeName { get; set; }
        /// <summary>
        /// 收货人电话
        /// </summary>
        public string ConsigneeMobile { get; set; }
        /// <summary>
        /// 收货地址
        /// </summary>
        public string ConsigneeAddress { get; set; }
        /// <summary>
        /// 状态1：待使用2已使用3已过期
        /// </summary>
        public int GiftCardState { get; set; }
        /// <summary>
        /// 物流编号
        /// </summary>
        public string ExpressNo { get; set; }
        /// <summary>
        /// 物流公司
        /// </summary>
        public string ExpressName { get; set; }
        /// <summary>
        /// 物流公司编码
        /// </summary>
        public string ExpressCode { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// 门店地址
        /// </summary>
        public string ShopAddress { get; set; }
        /// <summary>
        /// 礼品卡编号
        /// </summary>
        public int GiftNo { get; set; }
        /// <summary>
        /// 礼品卡卡号
        /// </summary>
        public string GiftNoNew { get; set; }
        /// <summary>
        /// 省
        /// </summary>
        public string Province { get; set; }
        /// <summary>
        /// 市
        /// </summary>
        public string City { get; set; }
        /// <summary>
        /// 区
        /// </summary>
        public string Area { get; set; }
        /// <summary>
        /// Goods lines included in this write-off.
        /// </summary>
        public List<GiftCardWriteOffDetailGiftOutDto> GiftList { get; set; }
        /// <summary>
        /// Shipment records attached to this write-off. It reuses the MarketingGiftCardExpress
        /// entity type directly.
        /// </summary>
        public List<MarketingGiftCardExpress> ExpressList { get; set; }
    }
    /// <summary>
    /// Export row for redemption codes. Each Description text names the corresponding column.
    /// GiftCardState is a string here, so the 0 and 1 flag reaches this row as text.
    /// </summary>
    public class MarketingGiftCardCodeDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 礼品卡编号
        /// </summary>
        [Description("礼品卡编号")]
        public string GiftNo { get; set; }
        /// <summary>
        /// 兑换码地址
        /// </summary>
        [Description("兑换码地址")]
        public string GiftCardCodeUrl { get; set; }
        /// <summary>
        /// 兑换码
        /// </summary>
        [Description("兑换码")]
        public string GiftCardCode { get; set; }
        /// <summary>
        /// 礼品卡状态（0正常1禁用）
        /// </summary>
        [Description("礼品卡状态")]
        public string GiftCardState { get; set; }
    }
    /// <summary>
    /// Query filter for code records. STime and ETime are strings that a caller must parse, and an
    /// int GiftCardState of 0 matches none of the listed states 1, 2 or 3.
    /// </summary>
    public class MarketingGiftCardLogFilterDto
    {
        /// <summary>
        /// 礼品卡兑换码
        /// </summary>
        public string GiftCardCode { get; set; }
        /// <summary>
        /// 渠道商
        /// </summary>
        public string Channel { get; set; }
        /// <summary>
        /// 礼品卡ID
        /// </summary>
        public string GiftCardID { get; set; }
        /// <summary>
        /// 状态1：待使用2已使用3已过期
        /// </summary>
        public int GiftCardState { get; set; }
        /// <summary>
        /// 生成起始时间
        /// </summary>
        public string STime { get; set; }
        /// <summary>
        /// 生成结束时间
        /// </summary>
        public string ETime { get; set; }
    }
    /// <summary>
    /// Export row for code records. GiftCardState is a string so a readable state label can be
    /// exported. Id carries no Description.
    /// </summary>
    public class MarketingGiftCardLogExport
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 礼品卡兑换码
        /// </summary>
        [Description("兑换码")]
        public string GiftCardCode { get; set; }
        /// <summary>
        /// 礼品卡名称
        /// </summary>
        [Description("礼品卡名称")]
        public string GiftCardName { get; set; }
        /// <summary>
        /// 状态1：待使用2已使用3已过期
        /// </summary>
        [Description("状态")]
        public string GiftCardState { get; set; }        
        /// <summary>
        /// 渠道商（默认系统）
        /// </summary>
        [Description("归属渠道商")]
        public string Channel { get; set; }
    }
    /// <summary>
    /// 修改兑换码状态入参
    /// </summary>
    public class MarketingGiftCardLogStateDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 状态1：待核销，2已核销
        /// </summary>
        public int GiftCardState { get; set; }
    }
    /// <summary>
    /// Delivery info for one write-off. Items lets the same shape carry a batch of deliveries. Each
    /// item can itself hold Items, so the nesting has no fixed depth.
    /// </summary>
    public class MarketingGiftCardLogDeliverDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 物流编号
        /// </summary>
        public string ExpressNo { get; set; }
        /// <summary>
        /// 物流公司
        /// </summary>
        public string ExpressName { get; set; }
        /// <summary>
        /// 物流公司编码
        /// </summary>
        public string ExpressCode { get; set; }
        /// <summary>
        /// Batch of deliveries. Each entry is the same type as its container.
        /// </summary>
        public List<MarketingGiftCardLogDeliverDto> Items { get; set; }
    }
    /// <summary>
    /// One imported delivery row. It is keyed by WriteOffLogID, with GiftCardCode alongside for
    /// matching.
    /// </summary>
    public class ImportGiftCardLogDeliverDto
    {
        /// <summary>
        /// 核销ID
        /// </summary>
        public string WriteOffLogID { get; set; }
        /// <summary>
        /// 礼品卡兑换码
        /// </summary>
        public string GiftCardCode { get; set; }
        /// <summary>
        /// 物流编号
        /// </summary>
        public string ExpressNo { get; set; }
        /// <summary>
        /// 物流公司
        /// </summary>
        public string ExpressName { get; set; }
        /// <summary>
        /// 物流公司编码
        /// </summary>
        public string ExpressCode { get; set; }
    }
    /// <summary>
    /// Identifies which record is written off and which member does it.
    /// </summary>
    public class WriteOffGiftCardDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        public string MemID { get; set; }
    }
    /// <summary>
    /// Card state shown to the member when redeeming. The four batch fields describe staged pickup:
    /// ExtractBatchNum batches, each of OnceExtractGoodsNum goods, spaced BatchExtractIntervalDays
    /// apart. LeftoverExtractBatchNum is the amount in the final batch.
    /// </summary>
    public class GiftCardWriteOffInfoOutDto
    {
        /// <summary>
        /// 礼品卡ID
        /// </summary>
        public string GiftCardID { get; set; }
        /// <summary>
        /// 礼品卡日志ID
        /// </summary>
        public string GiftCardLogID { get; set; }
        /// <summary>
        /// 状态1：待使用2：已使用3：已过期 
        /// </summary>
        public int GiftCardState { get; set; }
        /// <summary>
        /// 现金券（1：现金券 2：礼金券 3：礼品卡）
        /// </summary>
        public int GiftCardType { get; set; }
        /// <summary>
        /// 兑换码
        /// </summary>
        public string GiftCardCode { get; set; }
        /// <summary>
        /// 礼品卡名称
        /// </summary>
        public string GiftCardName { get; set; }
        /// <summary>
        /// 礼品卡面值
        /// </summary>
        public decimal GiftCardAmount { get; set; }
        /// <summary>
        /// 生成数量
        /// </summary>
        public int GetQuanity { get; set; }
        /// <summary>
        /// 是否实物或现金（0：现金1实物）
        /// </summary>
        public int IsSankeGet { get; set; }
        /// <summary>
        /// 核销方式（0线上1线下)
        /// </summary>
        public string DeliveryMethod { get; set; }
        /// <summary>
        /// 领取方式 0：手动 1：自动 2：扣费
        /// </summary>
        public int ExtractType { get; set; }
        /// <summary>
        /// 批次数
        /// </summary>
        public int ExtractBatchNum { get; set; }
        /// <summary>
        /// 批次内每次领取商品数量
        /// </summary>
        public int OnceExtractGoodsNum { get; set; }
        /// <summary>
        /// 批次间隔天数
        /// </summary>
        public int BatchExtractIntervalDays { get; set; }
        /// <summary>
        /// 领取最后一批次领取数量
        /// </summary>
        public int LeftoverExtractBatchNum { get; set; }
        /// <summary>
        /// 图片集合
        /// </summary>
        public string Images { get; set; }
        /// <summary>
        /// 礼品卡说明
        /// </summary>
        public string GiftCardRemark { get; set; }
        /// <summary>
        /// Goods on the card, with amounts already written off per line.
        /// </summary>
        public List<GiftCardWriteOffGiftInfoOutDto> GiftList { get; set; }
        /// <summary>
        /// Earlier write-offs of this card, including their shipping details.
        /// </summary>
        public List<GiftCardWriteOffLogDetailOutDto> GiftLogList { get; set; }
        /// <summary>
        /// 已激活数量
        /// </summary>
        public int ActivationNum { get; set; }
    }
    /// <summary>
    /// Goods line with remaining capacity. Quanity minus WriteOffQty gives what is left; for
    /// example, 3 minus 1 leaves 2. IsWriteOff uses 0 for online and 1 for offline.
    /// </summary>
    public class GiftCardWriteOffGiftInfoOutDto
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 商品条码
        /// </summary>
        public string GoodsCode { get; set; }        
        /// <summary>
        /// 商品类型：1：实物2：卡劵
        /// </summary>
        public int GoodsType { get; set; }
        /// <summary>
        /// 商品图片
        /// </summary>
        public string GoodsImage { get; set; }
        /// <summary>
        /// 商品描述
        /// </summary>
        public string GoodsDesc { get; set; }
        /// <summary>
        /// 商品数量
        /// </summary>
        public decimal Quanity { get; set; }
        /// <summary>
        /// 已核销数量
        /// </summary>
        public decimal WriteOffQty { get; set; }
        /// <summary>
        /// 核销方式（0线上1线下)
        /// </summary>
        public int IsWriteOff { get; set; }
        /// <summary>
        /// Available stock for this goods line. It is decimal, matching Quanity.
        /// </summary>
        public decimal Stock { get; set; }
    }
    /// <summary>
    /// One past write-off entry. LogisticsType decides whether the express fields or ShopName are
    /// meaningful.
    /// </summary>
    public class GiftCardWriteOffLogDetailOutDto
    {
        /// <summary>
        /// 核销时间
        /// </summary>
        public long WriteOffTime { get; set; }
        /// <summary>
        /// 核销内容
        /// </summary>
        public string WriteOffContent { get; set; }
        /// <summary>
        /// 现金券（1：现金券 2：礼金券 3：礼品卡）
        /// </summary>
        public int GiftCardType { get; set; }
        /// <summary>
        /// 物流方式
        /// </summary>
        public int LogisticsType { get; set; }
        /// <summary>
        /// 物流编号
        /// </summary>
        public string ExpressNo { get; set; }
        /// <summary>
        /// 物流公司
        /// </summary>
        public string ExpressName { get; set; }
        /// <summary>
        /// 物流公司编码
        /// </summary>
        public string ExpressCode { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }
    }
    /// <summary>
    /// Query filter for write-off records. STime and ETime are strings, and GiftCardState 0 falls
    /// outside the listed states.
    /// </summary>
    public class GiftCardWriteOffLogFilterDto
    {
        /// <summary>
        /// 对兑换码
        /// </summary>
        public string GiftCardCode { get; set; }
        /// <summary>
        /// 核销人姓名
        /// </summary>
        public string WriteOffMem { get; set; }
        /// <summary>
        /// 渠道商
        /// </summary>
        public string Channel { get; set; }
        /// <summary>
        /// 礼品卡ID
        /// </summary>
        public string GiftCardID { get; set; }
        /// <summary>
        /// 状态1：待使用2：已使用3：已过期
        /// </summary>
        public int GiftCardState { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 核销起始时间
        /// </summary>
        public string STime { get; set; }
        /// <summary>
        /// 核销结束时间
        /// </summary>
        public string ETime { get; set; }
    }
    /// <summary>
    /// 核销记录列表
    /// </summary>
    public class GiftCardWriteOffLogListOutDto
    {
        /// <summary>
        /// 核销记录ID
        /// </summary>
        [Description("核销记录ID")]
        public string WriteOffID { get; set; }
        /// <summary>
        /// 礼品卡卡号
        /// </summary>
        [Description("礼品卡卡号")]
        public string GiftNoNew { get; set; }
        /// <summary>
        /// 兑换码
        /// </summary>
        [Description("兑换码")]
        public string GiftCardCode { get; set; }
        /// <summary>
        /// 礼品卡名称
        /// </summary>
        [Description("礼品卡名称")]
        public string GiftCardName { get; set; }
        /// <summary>
        /// 现金券（1：现金券 2：礼金券 3：礼品卡）
        /// </summary>
        [Ignore]
        public int GiftCardType { get; set; }
        /// <summary>
        /// 物流方式1：物流寄送2：到店自提
        /// </summary>
        [Ignore]
        public int LogisticsType { get; set; }
        /// <summary>
        /// 状态1：待使用2：已使用3：已过期
        /// </summary>
        [Ignore]
        public int GiftCardState { get; set; }
        /// <summary>
        /// 面值
        /// </summary>
        [Ignore]
        public decimal GiftCardAmount { get; set; }
        /// <summary>
        /// 核销内容
        /// </summary>
        [Description("核销内容")]
        public string WriteOffContent { get; set; }
        /// <summary>
        /// 核销员工会员ID
        /// </summary>
        [Ignore]
        public string WriteOffMemID { get; set; }
        /// <summary>
        /// 核销员工会员
        /// </summary>
        [Description("核销人")]
        public string WriteOffMemName { get; set; }
        /// <summary>
        /// 核销时间
        /// </summary>
        [Description("核销时间")]
        public string WriteOffTime { get; set; }
        /// <summary>
        /// 核销门店
        /// </summary>
        [Ignore]
        public string ShopID { get; set; }
        /// <summary>
        /// 核销门店名称
        /// </summary>
        [Ignore]
        public string ShopName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Ignore]
        public string Remark { get; set; }
        /// <summary>
        /// 收货人
        /// </summary>
        [Description("收货人")]
        public string ConsigneeName { get; set; }
        /// <summary>
        /// 联系电话
        /// </summary>
        [Description("联系电话")]
        public string ConsigneeMobile { get; set; }
        /// <summary>
        /// 详细地址
        /// </summary>
        [Description("完整地址")]
        public string CompleteAddress { get; set; }
        /// <summary>
        /// 省
        /// </summary>
        [Description("收货省份")]
        public string Province { get; set; }
        /// <summary>
        /// 市
        /// </summary>
        [Description("收货城市")]
        public string City { get; set; }
        /// <summary>
        /// 区
        /// </summary>
        [Description("收货区域")]
        public string Area { get; set; }
        /// <summary>
        /// 详细地址
        /// </summary>
        [Description("收货地址")]
        public string ConsigneeAddress { get; set; }
        /// <summary>
        /// 渠道商
        /// </summary>
        [Description("归属渠道商")]
        public string Channel { get; set; }
        /// <summary>
        /// 物流编号
        /// </summary>
        [Ignore]
        public string ExpressNo { get; set; }
        /// <summary>
        /// 物流公司
        /// </summary>
        [Ignore]
        public string ExpressName { get; set; }
        /// <summary>
        /// 物流公司编码
        /// </summary>
        [Ignore]
        public string ExpressCode { get; set; }
    }
    /// <summary>
    /// Full detail for one write-off order. It holds both delivery and pickup fields, and
    /// LogisticsType decides which are meaningful.
    /// </summary>
    public class GiftCardWriteOffDetailOutDto
    {
        /// <summary>
        /// 核销单ID
        /// </summary>
        public string WriteOffID { get; set; }
        /// <summary>
        /// 礼品卡卡号
        /// </summary>
        public string GiftNoNew { get; set; }
        /// <summary>
        /// 礼品卡名称
        /// </summary>
        public string GiftCardName { get; set; }
        /// <summary>
        /// 兑换码
        /// </summary>
        public string GiftCardCode { get; set; }
        /// <summary>
        /// 现金券（1：现金券 2：礼金券 3：礼品卡）
        /// </summary>
        public int GiftCardType { get; set; }
        /// <summary>
        /// 物流方式1：物流寄送2：到店自提
        /// </summary>
        public int LogisticsType { get; set; }
        /// <summary>
        /// 状态1：待使用2：已使用3：已过期
        /// </summary>
        public int GiftCardState { get; set; }
        /// <summary>
        /// 核销面值
        /// </summary>
        public decimal GiftCardAmount { get; set; }
        /// <summary>
        /// 核销门店
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 核销门店名称
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// 核销员工会员ID
        /// </summary>
        public string WriteOffMemID { get; set; }
        /// <summary>
        /// 核销员工姓名
        /// </summary>
        public string WriteOffMemName { get; set; }
        /// <summary>
        /// 核销员工卡号
        /// </summary>
        public string WriteOffMemCode { get; set; }
        /// <summary>
        /// 渠道商
        /// </summary>
        public string Channel { get; set; }
        /// <summary>
        /// 收货人
        /// </summary>
        public string ConsigneeName { get; set; }
        /// <summary>
        /// 联系电话
        /// </summary>
        public string ConsigneeMobile { get; set; }
        /// <summary>
        /// 省
        /// </summary>
        public string Province { get; set; }
        /// <summary>
        /// 市
        /// </summary>
        public string City { get; set; }
        /// <summary>
        /// 区
        /// </summary>
        public string Area { get; set; }
        /// <summary>
        /// 详细地址
        /// </summary>
        public string ConsigneeAddress { get; set; }
        /// <summary>
        /// 物流费用
        /// </summary>
        public decimal Freight { get; set; }
        /// <summary>
        /// Goods lines written off in this order.
        /// </summary>
        public List<GiftCardWriteOffDetailGiftOutDto> GiftList { get; set; }
    }
    /// <summary>
    /// Goods line in a write-off detail. Quanity is decimal.
    /// </summary>
    public class GiftCardWriteOffDetailGiftOutDto
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 商品条码
        /// </summary>
        public string GoodsCode { get; set; }        
        /// <summary>
        /// 商品类型：1：实物2：卡劵
        /// </summary>
        public int GoodsType { get; set; }
        /// <summary>
        /// 商品数量
        /// </summary>
        public decimal Quanity { get; set; }
    }
    /// <summary>
    /// 礼品卡快递发货核销记录
    /// </summary>
    public class WxGiftCardLogForExpressDto
    {
        /// <summary>
        /// 核销ID
        /// </summary>
        public string WriteOffID { get; set; }
        /// <summary>
        /// 礼品卡名称
        /// </summary>
        public string GiftCardName { get; set; }
        /// <summary>
        /// 兑换码
        /// </summary>
        public string GiftCardCode { get; set; }
        /// <summary>
        /// 状态1：待使用2：已使用3：已过期
        /// </summary>
        public int GiftCardState { get; set; }
        /// <summary>
        /// 核销时间
        /// </summary>
        public long WriteOffTime { get; set; }
    }
}
