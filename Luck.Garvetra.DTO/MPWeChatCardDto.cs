using System;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// One coupon write-off record. UseBTime and UseETime are nullable, so a coupon may have no
    /// start or end bound. UseTime is always set.
    /// </summary>
    public class WriteOffConponLogDto
    {
		/// <summary>
		/// Record id.
		/// </summary>
		public string Id { get; set; }
        /// <summary>
        /// Internal member id, kept separate from CardID, which is the member number.
        /// </summary>
        public string MemID { get; set; }
        /// <summary>
        /// 会员编号
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// 会员姓名
        /// </summary>
        public string CardName { get; set; }
        /// <summary>
        /// 优惠券ID
        /// </summary>
        public string ConponID { get; set; }
        /// <summary>
        /// 优惠券标题
        /// </summary>
        public string ConponName { get; set; }
        /// <summary>
        /// 核销码
        /// </summary>
        public string ConponCode { get; set; }
        /// <summary>
        /// 开使使用时间
        /// </summary>
        public long? UseBTime { get; set; }
        /// <summary>
        /// 截至使用时间
        /// </summary>
        public long? UseETime { get; set; }
        /// <summary>
        /// 核销时间
        /// </summary>
        public long UseTime { get; set; }
        /// <summary>
        /// 核销门店
        /// </summary>
        public string UseShopID { get; set; }
    }
    /// <summary>
    /// 优惠券核销记录，Excel导出 Dto
    /// </summary>
    public class ConponUseLogExportDto
    {
        /// <summary>
        /// 核销记录ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        [System.ComponentModel.Description("会员卡号")]
        public string CardID { get; set; }
        /// <summary>
        /// 会员姓名
        /// </summary>
        [System.ComponentModel.Description("会员姓名")]
        public string CardName { get; set; }
        /// <summary>
        /// 优惠券名称
        /// </summary>
        [System.ComponentModel.Description("优惠券名称")]
        public string ConponName { get; set; }
        /// <summary>
        /// 核销码
        /// </summary>
        [System.ComponentModel.Description("核销码")]
        public string ConponCode { get; set; }
        /// <summary>
        /// 核销时间
        /// </summary>
        [System.ComponentModel.Description("核销时间")]
        public long UseTime { get; set; }
        /// <summary>
        /// 核销门店
        /// </summary>
        [System.ComponentModel.Description("核销门店")]
        public string UseShopID { get; set; }
    }

    /// <summary>
    /// Request to bind a member card. Type, Logintype, BindType and AppType are all strings, so
    /// comparisons against codes such as "1" are string compares. oldMemID names the member binding
    /// that gets replaced.
    /// </summary>
    public class BindMemCardDto
    {
        /// <summary>
        /// 第三方OpenID
        /// </summary>
        public string OpenID { get; set; }
        /// <summary>
        /// 微信卡包ID
        /// </summary>
        public string WxCardBagID { get; set; }
        /// <summary>
        /// 会员卡号或者手机号码
        /// </summary>
        public string CardOrMobile { get; set; }
        /// <summary>
        /// 会员卡密码
        /// </summary>
        public string PassWord { get; set; }
        /// <summary>
        /// 验证码
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// 1:领卡绑定2:卡号绑定
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 0:会员卡号验证 1:手机验证
        /// </summary>
        public string Logintype { get; set; }
        /// <summary>
        /// 手机加密串
        /// </summary>
        public string Encryptcode { get; set; }
        /// <summary>
        /// WX：微信订阅号，MINPRO：微信小程序，Zhifubao：支付宝订阅号，ALIMINPRO: 支付宝小程序
        /// </summary>
        public string AppType { get; set; }
        /// <summary>
        /// 1会员卡2非会员卡注意：非会员卡也能1绑定,会员卡和非会员卡看mem表里是否有记录
        /// </summary>
        public string BindType { get; set; }
        /// <summary>
        /// 被挤掉的MemID
        /// </summary>
        public string oldMemID { get; set; }
    }

    /// <summary>
    /// Card package display settings. IsEditRemark's own summary describes coupon write-off, so the
    /// name and the summary do not agree.
    /// </summary>
    public class WxCardPackageSettingOutPut
    {
        /// <summary>
        /// 是否允许修改积分  1允许同时显示剩余积分，0只显示剩余积分
        /// </summary>
        public int IsEnablePointChange { get; set; }

        /// <summary>
        /// 自定义备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 是否允许会员核销优惠券  true 是 false 否
        /// </summary>
        public bool IsEditRemark { get; set; }
    }

    /// <summary>
    /// Whether a lookup matched one member or several. The summary says true means exactly one,
    /// which inverts the name.
    /// </summary>
    public class CheckMuchMemberDto
    {
        /// <summary>
        /// false 有多个 true只有一个
        /// </summary>
        public bool IsMuchMember { get; set; }

        /// <summary>
        /// Card number, used when a single member matched.
        /// </summary>
        public string CardID { get; set; }        
    }
    /// <summary>
    /// 可用 会员计次核销列表
    /// </summary>
    public class MemberCountCardDto
    {
        /// <summary>
        /// Member that owns this count package. CardID is the package id, not the member card
        /// number.
        /// </summary>
        public string MemID { get; set; }
        /// <summary>
        /// 会员计次ID
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// 会员计次卡
        /// </summary>
        public string CardName { get; set; }
        /// <summary>
        /// 商品编号
        /// </summary>
        public string GoodsCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 剩余次数
        /// </summary>
        public decimal TotalNum { get; set; }
        /// <summary>
        /// 单次核销数量，核销端选择
        /// </summary>
        public decimal Number { get; set; }
        /// <summary>
        /// 套餐过期时间
        /// </summary>
        public string PassDate { get; set; }
        /// <summary>
        /// 核销门店
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// 是否限制 0否 1是
        /// </summary>
        public int IsLimit { get; set; }
    }
    /// <summary>
    /// 延期入参dto
    /// </summary>
    public class DelayMemberCountCardInputDto
    {
        /// <summary>
        /// MemID
        /// </summary>
        public string MemID { get; set; }
        /// <summary>
        /// 会员计次套餐实例ID
        /// </summary>
        public string MemberCountCardID { get; set; }
        /// <summary>
        /// 延期后的过期时间，时间戳
        /// </summary>
        public long PassDate { get; set; }        
    }
    /// <summary>
    /// 会员剩余次数明细
    /// </summary>
    public class MemSurplusCountDetailDto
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
        /// 单位
        /// </summary>
        public string Unit { get; set; }
        /// <summary>
        /// 商品次数
        /// </summary>
        public decimal Number { get; set; }
        /// <summary>
        /// 是否限制 0否 1是
        /// </summary>
        public int IsLimit { get; set; }        
    }
    /// <summary>
    /// 会员计次商品汇总
    /// </summary>
    public class MemberCountGoodsSummaryDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 商品编号
        /// </summary>
        [System.ComponentModel.Description("商品编号")]
        public string GoodsCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        [System.ComponentModel.Description("商品名称")]
        public string GoodsName { get; set; }
        /// <summary>
        /// 累计充次次数
        /// </summary>
        [System.ComponentModel.Description("累计充次个数")]
        public decimal TotalRegNum { get; set; }
        /// <summary>
        /// 总充次金额
        /// </summary>
        [System.ComponentModel.Description("总充次金额")]
        public decimal TotalCountMoney { get; set; }
        /// <summary>
        /// 累计充次次数
        /// </summary>
        [System.ComponentModel.Description("累计充次次数")]
        public decimal TotalRegCount { get; set; }
        /// <summary>
        /// 累计使用次数
        /// </summary>
        [System.ComponentModel.Description("累计使用次数")]
        public decimal TotalUseCount { get; set; }
        /// <summary>
        /// 剩余有效次数
        /// </summary>
        [System.ComponentModel.Description("剩余有效次数")]
        public decimal LeftoverValidCount { get; set; }
        /// <summary>
        /// 剩余过期次数
        /// </summary>
        [System.ComponentModel.Description("剩余过期次数")]
        public decimal LeftoverExpireCount { get; set; }
    }
    /// <summary>
    /// XX卡剩余次数
    /// </summary>
    public class MemberRemainingCountDto
    {
        /// <summary>
        /// MemId
        /// </summary>
        public string MemID { get; set; }
        /// <summary>
        /// 计次余额
        /// </summary>
        public decimal RemainingCount { get; set; }
    }
}
