using System;
using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    #region 下单数据来源输入输出对象
    #region 订单基类
    /// <summary>
    /// 积分兑换单据
    /// </summary>
    public class RedeemGiftBillDto
    {
        #region v3.4新增增同城速递时间段
        /// <summary>
        /// 同城速递开始时间=从订单小票上获取
        /// </summary>
        public Int64 CityExpressStartTime { get; set; }
        /// <summary>
        /// 同城速递结束时间=从订单小票上获取
        /// </summary>
        public Int64 CityExpressEndTime { get; set; }
        #endregion
        #region 批量新增积分兑换单据
        /// <summary>
        /// 积分兑换订单信息
        /// </summary>
        public RedeemGiftDto Order { get; set; }
        /// <summary>
        /// 积分兑换订单子表信息
        /// </summary>
        public List<RedeemGiftDetailDto> Details { get; set; }
        /// <summary>
        /// 版本号[v3.3]
        /// </summary>
        public int APIVersionNumber { get; set; }
        #endregion
    }
    #endregion
    #region POS机
    /// <summary>
    /// 积分兑换订单
    /// </summary>
    public class RedeemGiftDto
    {
        /// <summary>
        /// 1POS2微信点餐3智能设备
        /// </summary>
        public int OrderType { get; set; }
        /// <summary>
        /// 会员密码
        /// </summary>
        public string MemberPwd { get; set; }
        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }
        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        #region v3.0新增
        /// <summary>
        /// 来源:1:pos机 2.掌柜宝 3微信点餐[对应OrderType] 4:小程序下单
        /// </summary>
        public int Source { get; set; }
        /// <summary>
        /// OO临时挂单 PP临时订单 FF最终订单 XX取消订单
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// 物流方式:1：城市速运2：不同城速运
        /// </summary>
        public int LogisticsWay { get; set; }
        /// <summary>
        /// 收货ID
        /// </summary>
        public string ConsigneeID { get; set; }
        /// <summary>
        /// 微信OpenID
        /// </summary>
        public string OpenID { get; set; }
        #endregion
    }
    #endregion
    #region 积分兑换详细信息
    /// <summary>
    /// 积分兑换商品
    /// </summary>
    public class RedeemGiftDetailDto
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// [v2.8新增][自增加后的枚举值]
        /// </summary>
        public int GoodsType { get; set; }
        /// <summary>
        /// v3.4新增微信点餐-单商品下单接口新增商品编码
        /// </summary>
        public string GoodsCode { get; set; }
        /// <summary>
        /// v3.4新增微信点餐-单商品下单接口新增商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// v3.4新增微信点餐-单商品下单接口新增优惠后单价
        /// </summary>
        public decimal DiscountPrice { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Number { get; set; }
        /// <summary>
        /// 小计[price*number]
        /// </summary>
        public decimal TotalMoney { get; set; }
    }
    #endregion
    #region 撤销积分兑换单
    /// <summary>
    /// 撤销积分兑换单输入模型
    /// </summary>
    public class RedeemGiftRevokeDto
    {
        /// <summary>
        /// 订单ID
        /// </summary>
        public string OrderID { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 撤销密码
        /// </summary>
        public string RevokePwd { get; set; }
    }
    #endregion
    #region 积分兑换单据查询
    /// <summary>
    /// 积分兑换单查询过滤器
    /// </summary>
    public class RedeemGiftFilterDto
    {
        /// <summary>
        /// 开始日期
        /// </summary>
        public Int64 BTime { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        public Int64 ETime { get; set; }
        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardID { get; set; }

        /// <summary>
        /// 开始积分
        /// </summary>
        public decimal? TotalPoint_Start { get; set; }
        /// <summary>
        /// 结束积分
        /// </summary>
        public decimal? TotalPoint_End { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 操作员[登陆员工ID]
        /// </summary>
        public string UserID { get; set; }
        /// <summary>
        /// 门店
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 撤销状态[0：全部 1：为撤销 2已撤销]
        /// </summary>
        public int RevokeState { get; set; }
    }
    #endregion
    #region 积分兑换列表 
    /// <summary>
    /// 积分兑换查询输出模型
    /// </summary>
    public class RedeemGiftOutputDto
    {
        /// <summary>
        /// 记录表主键
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Bill code of the redemption.
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int OrderType { get; set; }
        /// <summary>
        /// 积分兑换日期
        /// </summary>
        public Int64 CreateTime { get; set; }
        /// <summary>
        /// Member card number.
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// Member name.
        /// </summary>
        public string CardName { get; set; }
        /// <summary>
        /// Member avatar.
        /// </summary>
        public string Avatar { get; set; }
        /// <summary>
        /// 会员电话
        /// </summary>
        public string Mobile { get; set; }
        /// <summary>
        /// Total of the redemption. The detail lines give each subtotal as price*number.
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 操作员
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 门店
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// 积分兑换备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 充次总件次
        /// </summary>
        public decimal TotalNum { get; set; }
    }
    #region 积分兑换详细
    /// <summary>
    /// 积分兑换所有信息
    /// </summary>
    public class RedeemGiftOrderDetailOutputDto
    {
        /// <summary>
        /// 订单信息
        /// </summary>
        public RedeemGiftOrderDetailOrderOutputDto Order { get; set; }
        /// <summary>
        /// 订单明细
        /// </summary>
        public List<RedeemGiftOrderDetailOrderListOutputDto> Details { get; set; }
        /// <summary>
        /// 业绩提成等级
        /// </summary>
        public string LevelIdentifying { get; set; }
    }
    /// <summary>
    /// 积分兑换明细订单明细
    /// </summary>
    public class RedeemGiftOrderDetailOrderOutputDto
    {

        /// <summary>
        /// Record key of the redemption order.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 本地生成编号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 单据类型[2：直接下单 3：前台点餐 5：抽奖领取礼品]
        /// </summary>
        public int OrderType { get; set; }
        /// <summary>
        /// 积分兑换时间时间戳
        /// </summary>
        public Int64 CreateTime { get; set; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// 会员姓名
        /// </summary>
        public string CardName { get; set; }
        /// <summary>
        /// 会员电话
        /// </summary>
        public string Mobile { get; set; }
        /// <summary>
        /// 头像
        /// </summary>
        public string Avatar { get; set; }
        /// <summary>
        /// 等级名称
        /// </summary>
        public string LevelName { get; set; }
        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 操作员
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 门店
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// 充值备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 撤销操作员
        /// </summary>
        public string RevokeUserName { get; set; }
        /// <summary>
        /// 撤销备注
        /// </summary>
        public string RevokeRemark { get; set; }
        /// <summary>
        /// 撤销日期
        /// </summary>
        public Int64 RevokeTime { get; set; }
        /// <summary>
        /// 撤销状态[1：未撤销 2：已撤销]
        /// </summary>
        public int RevokeState { get; set; }
    }
    /// <summary>
    /// 积分兑换明细
    /// </summary>
    public class RedeemGiftOrderDetailOrderListOutputDto
    {
        /// <summary>
        /// [v2.8新增][自增加后的枚举值]
        /// </summary>
        public int GoodsType { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// 本地生成编号
        /// </summary>
        public string GoodsCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 优惠后单价
        /// </summary>
        public decimal DiscountPrice { get; set; }
        /// <summary>
        /// 购买数量
        /// </summary>
        public decimal Number { get; set; }
        /// <summary>
        /// 总额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 图片
        /// </summary>
        public string Images { get; set; }
    }
    #endregion
    #endregion
    #region 积分兑换打印小票
    /// <summary>
    /// 积分兑换小票输出模型
    /// </summary>
    public class CarBackDto
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// [v2.8新增][自增加后的枚举值]
        /// </summary>
        public int GoodsType { get; set; }
        /// <summary>
        /// v3.3新增微信点餐-实物商品、计次商品、套餐商品【兑换】输出模型新增商品编码
        /// </summary>
        public string GoodsCode { get; set; }
        /// <summary>
        /// v3.3新增微信点餐-实物商品、计次商品、套餐商品【兑换】输出模型新增商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// v3.3新增微信点餐-实物商品、计次商品、套餐商品【兑换】输出模型新增单品零售价
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// v3.3新增微信点餐-实物商品、计次商品、套餐商品【兑换】输出模型新增单品剩余库存数
        /// </summary>
        public decimal StockNum { get; set; }
        /// <summary>
        /// v3.3新增微信点餐-实物商品、计次商品、套餐商品【兑换】输出模型新增单品所需积分
        /// </summary>
        public decimal ExchangePoint { get; set; }
    }
    #endregion
    #endregion

}
