using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Homepage settings plus the lists shown on it. IsClosed 1 means the mall is closed.
    /// GoodRowNumber sets how many goods appear per page.
    /// </summary>
    public class MpHomeSettingDto
    {
        /// <summary>
        /// 是否关闭商城 0=开启 1=关闭
        /// </summary>
        public byte IsClosed { get; set; }
        /// <summary>
        /// 是否开启领取优惠券
        /// </summary>
        public byte IsCoupon { get; set; }
        /// <summary>
        /// 秒杀活动
        /// </summary>
        public byte IsFlashSale { get; set; }
        /// <summary>
        /// 商品单页显示个数
        /// </summary>
        public int GoodRowNumber { get; set; }
        /// <summary>
        /// 商城公告
        /// </summary>
        public List<MpNoticeTitleDto> NoticeList { get; set; }
        /// <summary>
        /// 商城活动
        /// </summary>
        public List<ActivityOutputDto> ActivityList { get; set; }
        /// <summary>
        /// 团购活动
        /// </summary>
        public List<HomeSettingGroupShowDto> GroupList { get; set; }
        /// <summary>
        /// 热门商品
        /// </summary>
        public List<HomeSettingGoodShowDto> GoodList { get; set; }
        /// <summary>
        /// 可使用优惠券数量
        /// </summary>
        public int ConponNumber { get; set; }
        //是否开启拼团 0=未开启 1=开启
        public int ShowGroup { get; set; }
    }
    /// <summary>
    /// A group campaign card on the homepage. GroupSaleNumber and TotalGroupNumber are decimals
    /// here, while HomeSettingGroupDto holds an int TotalGroupNumber.
    /// </summary>
    public class HomeSettingGroupShowDto
    {
        /// <summary>
        /// 团购ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 团购名称
        /// </summary>
        public string ActivityName { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// 活动图片
        /// </summary>
        public string GoodsImage { get; set; }
        /// <summary>
        /// 商品原价
        /// </summary>
        public decimal GoodsPrice { get; set; }
        /// <summary>
        /// 团购价格
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 成团总人数
        /// </summary>
        public int GroupNumber { get; set; }
        /// <summary>
        /// 累计销售
        /// </summary>
        public decimal GroupSaleNumber { get; set; }
        /// <summary>
        /// 收到已拼团总数
        /// </summary>
        public decimal TotalGroupNumber { get; set; }
        /// <summary>
        /// 活动状态(0=未开始 1=进行中 -1=已结束)
        /// </summary>
        public int State { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public long GroupStartTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public long GroupEndTime { get; set; }
        /// <summary>
        /// 规格ID
        /// </summary>
        public string SpecsID { get; set; }
    }
    /// <summary>
    /// A featured goods card on the homepage. IsDiscount uses 1 for discounted and 2 for not,
    /// unlike the 0/1/2 scheme in MPGoodsListInfoDto.
    /// </summary>
    public class HomeSettingGoodShowDto
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 商品价格
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 会员价格
        /// </summary>
        public decimal MembershipPrice { get; set; }
        /// <summary>
        /// 商品首页图
        /// </summary>
        public string Images { get; set; }
        /// <summary>
        /// 所属分类
        /// </summary>
        public string GoodsClass { get; set; }
        /// <summary>
        /// 是否优惠  1=优惠 2=不优惠
        /// </summary>
        public byte IsDiscount { get; set; }
        /// <summary>
        /// 商品特价
        /// </summary>
        public decimal Specials { get; set; }
        /// <summary>
        /// 最低折扣
        /// </summary>
        public decimal MinDiscount { get; set; }
        /// <summary>
        /// 页面设置ID
        /// </summary>
        public string SettingId { get; set; }
        /// <summary>
        /// 上架ID
        /// </summary>
        public string ShelvesId { get; set; }
        /// <summary>
        /// 商品单位
        /// </summary>
        public string MeasureUnit { get; set; }
    }

    //团购活动信息DTO
    public class GroupActivityInfoDto
    {
        /// <summary>
        /// Campaign key.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 活动名称
        /// </summary>
        public string ActivityName { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// 规格ID
        /// </summary>
        public string SpecsID { get; set; }
        /// <summary>
        /// 商品原价
        /// </summary>
        public decimal GoodsPrice { get; set; }
        /// <summary>
        /// 团购价格
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 每团人数
        /// </summary>
        public int GroupNumber { get; set; }
        /// <summary>
        /// 已拼团数量
        /// </summary>
        public decimal GroupSaleNumber { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public long GroupStartTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public long GroupEndTime { get; set; }
        /// <summary>
        /// 团购有效期
        /// </summary>
        public decimal GroupEffectiveTime { get; set; }
        /// <summary>
        /// 图片1
        /// </summary>
        public string Image1 { get; set; }
        /// <summary>
        /// 图片2
        /// </summary>
        public string Image2 { get; set; }
        /// <summary>
        /// 图片3
        /// </summary>
        public string Image3 { get; set; }
        /// <summary>
        /// 图片4
        /// </summary>
        public string Image4 { get; set; }
        /// <summary>
        /// 图片5
        /// </summary>
        public string Image5 { get; set; }
        /// <summary>
        /// 图片6
        /// </summary>
        public string DetailImage1 { get; set; }
        /// <summary>
        /// 图片7
        /// </summary>
        public string DetailImage2 { get; set; }
        /// <summary>
        /// 图片8
        /// </summary>
        public string DetailImage3 { get; set; }
        /// <summary>
        /// 图片9
        /// </summary>
        public string DetailImage4 { get; set; }
        /// <summary>
        /// 图片10
        /// </summary>
        public string DetailImage5 { get; set; }
        /// <summary>
        /// 商品类型 1=实物 2=虚拟
        /// </summary>
        public int GoodsType { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        public string GoodsCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 活动状态(0=未开始 1=进行中 -1=已结束)
        /// </summary>
        public int State { get; set; }
        /// <summary>
        /// 商品图片
        /// </summary>
        public string GoodsImage { get; set; }
        /// <summary>
        /// 商品描述
        /// </summary>
        public string GoodsRemark { get; set; }
        /// <summary>
        /// 上架状态 -1=过期 0=未上架 1=已上架
        /// </summary>
        public int ShelvesStatus { get; set; }
        /// <summary>
        /// 下单人数
        /// </summary>
        public int BuyNumber { get; set; }
        /// <summary>
        /// 开启拼团 0=未开启 1=开启
        /// </summary>
        public byte IsAssemble { get; set; }
    }

    //参团记录显示DTO
    public class GroupLogShowDto
    {
        /// <summary>
        /// Group key.
        /// </summary>
        public string GroupID { get; set; }
        /// <summary>
        /// Members needed to complete the group.
        /// </summary>
        public int GroupNumber { get; set; }
        /// <summary>
        /// How long the group stays open. No unit is given in this type.
        /// </summary>
        public decimal GroupEffectiveTime { get; set; }
        /// <summary>
        /// When the group was opened, as a long timestamp.
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// Group leader's avatar.
        /// </summary>
        public string Avatar { get; set; }
        /// <summary>
        /// Group leader's display name.
        /// </summary>
        public string CardName { get; set; }
        /// <summary>
        /// Members who have joined so far.
        /// </summary>
        public int MemberNumber { get; set; }
    }

    /// <summary>
    /// Recharge promotion shown on the homepage. Spending LimitUsedAmount earns GiveMoney back.
    /// </summary>
    public class HomeSettingRechargeDto
    {
        /// <summary>
        /// Row key of this homepage entry.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Promotion name.
        /// </summary>
        public string ActName { get; set; }
        /// <summary>
        /// 消费金额（元）
        /// </summary>
        public decimal LimitUsedAmount { get; set; }
        /// <summary>
        /// 返赠金额
        /// </summary>
        public decimal GiveMoney { get; set; }
        /// <summary>
        /// 充值活动ID
        /// </summary>
        public string ActivityID { get; set; }
    }
    /// <summary>
    /// Homepage group entry. GroupActivityID points to the campaign, while Id is this entry's own
    /// key.
    /// </summary>
    public class HomeSettingGroupDto
    {
        /// <summary>
        /// Key of the homepage entry, not of the campaign.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 活动名称
        /// </summary>
        public string ActivityName { get; set; }
        /// <summary>
        /// 活动图片
        /// </summary>
        public string ActivityImage { get; set; }
        /// <summary>
        /// 成团总人数
        /// </summary>
        public int GroupNumber { get; set; }
        /// <summary>
        /// 累计销售
        /// </summary>
        public int TotalGroupNumber { get; set; }
        /// <summary>
        /// 团购价格
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 商品原价
        /// </summary>
        public decimal GoodsPrice { get; set; }
        /// <summary>
        /// 团购活动ID,t_vs_GroupBuyingGoods的主键
        /// </summary>
        public string GroupActivityID { get; set; }
        /// <summary>
        /// 状态(0=未开始 1=进行中 -1=已结束)
        /// </summary>
        public int State { get; set; }
    }
    /// <summary>
    /// Homepage notice link. NoticeID refers to the notice, while Id is the link row.
    /// </summary>
    public class MpHomeSettingNoticeDto
    {
        /// <summary>
        /// Key of the link row.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 通知标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// Key of the notice being shown.
        /// </summary>
        public string NoticeID { get; set; }
    }
}
