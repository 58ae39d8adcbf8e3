using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    //营销设置DTO
    public class MPGroupbuyingSettingDto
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
        /// 商品ID 对应 t_vs_GoodsInfo中的GoodsID
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 参团价格
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 分组人数
        /// </summary>
        public int GroupNumber { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 团购开始时间
        /// </summary>
        public long GroupStartTime { get; set; }
        /// <summary>
        /// 团购结束时间
        /// </summary>
        public long GroupEndTime { get; set; }
        /// <summary>
        /// 状态(0=未开始 1=进行中 -1=已结束)
        /// </summary>
        public int State { get; set; }
    }

    //营销设置过滤DTO
    public class MPGroupbuyingSettingFilterDto
    {
        /// <summary>
        /// 活动名称
        /// </summary>
        public string ActivityName { get; set; }
        /// <summary>
        /// 状态(0=未开始 1=进行中 -1=已结束)
        /// </summary>
        public int State { get; set; }
    }

    //营销设置选择DTO
    public class MPGroupbuyingSettingSelDto
    {
        /// <summary>
        /// Campaign key paired with its name for selection lists.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 活动名称
        /// </summary>
        public string ActivityName { get; set; }
    }

    //团购商品DTO
    public class MPGroupbuyingGoodsDto
    {
        /// <summary>
        /// 商品ID，对应t_vs_GoodsInfo中的GoodsID
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        public string GoodsCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 商品图片
        /// </summary>
        public string Images { get; set; }
        /// <summary>
        /// 库存
        /// </summary>
        public decimal StockNum { get; set; }
        /// <summary>
        /// 规格编码
        /// </summary>
        public string SpecsNo { get; set; }
        /// <summary>
        /// 规格ID
        /// </summary>
        public string SpecsID { get; set; }
        /// <summary>
        /// 规格名称
        /// </summary>
        public string SpecsName { get; set; }
        /// <summary>
        /// 会员价
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 商品描述
        /// </summary>
        public string SpecsDetail { get; set; }
        /// <summary>
        /// 规格类型(1=单规格，2=多规格)
        /// </summary>
        public int SpecsType { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
    }

    //团购设置录入DTO
    public class MPGroupbuyingSettingInputDto
    {
        /// <summary>
        /// Empty when creating a campaign, otherwise the key of the campaign being edited.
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
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }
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
        public string GoodsRemark { get; set; }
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
        /// 每单购物数量
        /// </summary>
        public int BuyNumber { get; set; }
        /// <summary>
        /// 每团人数
        /// </summary>
        public int GroupNumber { get; set; }
        /// <summary>
        /// 成团总数
        /// </summary>
        public int TotalGroupNumber { get; set; }
        /// <summary>
        /// 团购有效期
        /// </summary>
        public decimal GroupEffectiveTime { get; set; }
        /// <summary>
        /// 团购开始时间
        /// </summary>
        public long GroupStartTime { get; set; }
        /// <summary>
        /// 团购结束时间
        /// </summary>
        public long GroupEndTime { get; set; }
        /// <summary>
        /// 最晚配货时间（小时）
        /// </summary>
        public int? LatestDeliveryTime { get; set; }
        /// <summary>
        /// 自提开始日期
        /// </summary>
        public long? WriteOffStartTime { get; set; }
        /// <summary>
        /// 自提结束日期
        /// </summary>
        public long? WriteOffEndTime { get; set; }
        /// <summary>
        /// 开启拼团 0=未开启 1=开启
        /// </summary>
        public byte IsAssemble { get; set; }
        /// <summary>
        /// 是否模拟团
        /// </summary>
        public byte IsSimulation { get; set; }
        /// <summary>
        /// 活动状态(0=未开始 1=进行中 -1=已结束)
        /// </summary>
        public int State { get; set; }
        /// <summary>
        /// 快递 1=开启 0=未开启
        /// </summary>
        public byte ExpressDelivery { get; set; }
        /// <summary>
        /// 同城 1=开启 0=未开启
        /// </summary>
        public byte CityDelivery { get; set; }
        /// <summary>
        /// 自提 1=开启 0=未开启
        /// </summary>
        public byte SelfTaking { get; set; }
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
        /// 备注
        /// </summary>
        public string Remark { get; set; }
    }

    //参团记录过滤DTO
    public class MPGroupbuyingGroupLogFilterDto
    {
        /// <summary>
        /// 营销ID
        /// </summary>
        public string ActivityID { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public string StartTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public string EndTime { get; set; }
    }

    //参团记录DTO
    public class MPGroupbuyingGroupLogDto
    {
        /// <summary>
        /// Key of one opened group.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 营销名称
        /// </summary>
        public string ActivityName { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 成团总数
        /// </summary>
        public int GroupNumber { get; set; }
        /// <summary>
        /// 已满团数量
        /// </summary>
        public int MemberNumber { get; set; }
        /// <summary>
        /// 当前状态 0=未满团 1=已满团 -1=已过期
        /// </summary>
        public int GroupState { get; set; }
        /// <summary>
        /// 开团时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 成团时间
        /// </summary>
        public long? GroupTime { get; set; }
    }

    //参团记录详细DTO
    public class MPGroupbuyingLogDto
    {
        /// <summary>
        /// 会员ID
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// 会员名称
        /// </summary>
        public string CardName { get; set; }
        /// <summary>
        /// 抵扣金额
        /// </summary>
        public string DiscountMoney { get; set; }
        /// <summary>
        /// 状态(0=已付款 1=等待开奖 2-1=已中奖 2=未中奖)
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 团购状态(0=未满团 1=已满团 -1=已过期)
        /// </summary>
        public int GroupState { get; set; }
    }
    /// <summary>
    /// Refers to a group by the GroupID it received on joining.
    /// </summary>
    public class MPGroupOrderDto
    {
        /// <summary>
        /// 参团ID
        /// </summary>
        public string GroupID { get; set; }
    }
    /// <summary>
    /// Group-buying checkout: order header, lines, address and member payment password.
    /// GroupBuyingLog links the purchase to the group it joins or opens.
    /// </summary>
    public class MpGroupConsumeBillDto: ConsumeBillBaseDto
    {
        /// <summary>
        /// 商城订单消费输入DTO
        /// </summary>
        public MpGroupConsumeOrderInputDto Order { get; set; }
        /// <summary>
        /// 明细信息
        /// </summary>
        public List<ConsumeOrderDetailInputDto> Details { get; set; }
        /// <summary>
        /// 收货地址
        /// </summary>
        public Domain.Entities.MPConsigneeAddress ConsigneeInfo { get; set; }
        /// <summary>
        /// Member's payment password for paying from the card balance.
        /// </summary>
        public string MemberPwd { get; set; }
        /// <summary>
        /// 会员OpenID
        /// </summary>
        public string OpenID { get; set; }
        /// <summary>
        /// Group the purchase belongs to. GroupID is set only after joining.
        /// </summary>
        public MpGroupConsumeLogInputDto GroupBuyingLog { get; set; }
        /// <summary>
        /// API version the caller speaks. Its values are not defined in this type.
        /// </summary>
        public int APIVersionNumber { get; set; }
    }
    /// <summary>
    /// Group order header. The delivery window and pickup window are strings, unlike the long
    /// timestamps in the campaign settings.
    /// </summary>
    public class MpGroupConsumeOrderInputDto : ConsumeOrderInputDto
    {
        /// <summary>
        /// 订单状态：1=未完成 2=已完成 -1未取消
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// 物流方式(1=自提÷ 2=配送)
        /// </summary>
        public int LogisticsWay { get; set; }
        /// <summary>
        /// 配送地址ID
        /// </summary>
        public string ConsigneeID { get; set; }
        /// <summary>
        /// 配送金额
        /// </summary>
        public decimal Postage { get; set; }
        /// <summary>
        /// 自提开始时间
        /// </summary>
        public string WriteOffStartTime { get; set; }
        /// <summary>
        /// 自提结束时间
        /// </summary>
        public string WriteOffEndTime { get; set; }
        /// <summary>
        /// 配送地址地址
        /// </summary>
        public string DeliveryAddress { get; set; }
        /// <summary>
        /// 配送开始时间
        /// </summary>
        public string DeliveryStartTime { get; set; }
        /// <summary>
        /// 配送结束时间
        /// </summary>
        public string DeliveryEndTime { get; set; }
        /// <summary>
        /// 收件人姓名
        /// </summary>
        public string DeliveryName { get; set; }
        /// <summary>
        /// 收件人手机
        /// </summary>
        public string DeliveryMobile { get; set; }
    }
    /// <summary>
    /// Ties an order to a group campaign. GroupID is blank until the member has joined a group.
    /// </summary>
    public class MpGroupConsumeLogInputDto
    {
        /// <summary>
        /// 团购ID(参团后插入值)
        /// </summary>
        public string GroupID { get; set; }
        /// <summary>
        /// 团购项目ID
        /// </summary>
        public string GroupSettingID { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// 会员OpenId
        /// </summary>
        public string OpenID { get; set; }
    }
    /// <summary>
    /// One group as shown to a member. UnGroupNumber is the count still needed; for example,
    /// GroupNumber 5 with MemberNumber 3 leaves 2.
    /// </summary>
    public class MpGroupLogDetailDto
    {
        /// <summary>
        /// Group key.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 当前状态 0=未满团 1=已满团 -1=已过期
        /// </summary>
        public int GroupState { get; set; }
        /// <summary>
        /// 成团总数
        /// </summary>
        public int GroupNumber { get; set; }
        /// <summary>
        /// 已满团数量
        /// </summary>
        public int MemberNumber { get; set; }
        /// <summary>
        /// 团购有效期
        /// </summary>
        public decimal GroupEffectiveTime { get; set; }
        /// <summary>
        /// 活动名称
        /// </summary>
        public string ActivityName { get; set; }
        /// <summary>
        /// 活动图片
        /// </summary>
        public string ActivityImage { get; set; }
        /// <summary>
        /// 商品原价
        /// </summary>
        public decimal GoodsPrice { get; set; }
        /// <summary>
        /// 商品图片
        /// </summary>
        public string GoodsImages { get; set; }
        /// <summary>
        /// 团购价格
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 是否已参与 1=参与 其它不参与
        /// </summary>
        public byte IsParticipate { get; set; }
        /// <summary>
        /// 团购项目ID
        /// </summary>
        public string GroupSettingID { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// 规格Id
        /// </summary>
        public string SpecsID { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        public string GoodsCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 商品类型(1=实物商品 2=虚拟商品)
        /// </summary>
        public int GoodsType { get; set; }
        /// <summary>
        /// 规格类型(1=单规格 2=多规格)
        /// </summary>
        public int SpecsType { get; set; }
        /// <summary>
        /// 订单编码
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 团过期时间
        /// </summary>
        public long GroupEndTime { get; set; }
        /// <summary>
        /// 还差人数
        /// </summary>
        public int UnGroupNumber { get; set; }
        /// <summary>
        /// 商品数量
        /// </summary>
        public int BuyNumber { get; set; }
        /// <summary>
        /// 是否团长 1=是 其它不是
        /// </summary>
        public int IsTroupe { get; set; }
        /// <summary>
        /// 是否下单 1=是 其它否
        /// </summary>
        public int IsPay { get; set; }
    }
    /// <summary>
    /// One participant shown in a group. IsTroupe here is 2 for the leader, while
    /// MpGroupLogDetailDto uses 1.
    /// </summary>
    public class GroupMemberDto
    {
        /// <summary>
        /// 参团时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 微信头像
        /// </summary>
        public string Avatar { get; set; }
        /// <summary>
        /// 昵称
        /// </summary>
        public string CardName { get; set; }
        /// <summary>
        /// 是否团长 1=否 2=是
        /// </summary>
        public byte IsTroupe { get; set; }
        /// <summary>
        /// 订单编码
        /// </summary>
        public string BillCode { get; set; }
    }
    /// <summary>
    /// Mini-program payment request. PayMoney is a string, so the amount is formatted by the
    /// caller. PayDetail carries the full group checkout.
    /// </summary>
    public class MPMiniPayInputDto
    {
        /// <summary>
        /// 客户openid
        /// </summary>
        public string OpenID { get; set; }
        /// <summary>
        /// 公众号的APPID
        /// </summary>
        public string APPID { get; set; }
        /// <summary>
        /// 支付金额
        /// </summary>
        public string PayMoney { get; set; }
        /// <summary>
        /// Group order to be created once payment goes through.
        /// </summary>
        public MpGroupConsumeBillDto PayDetail { get; set; }
    }
}
