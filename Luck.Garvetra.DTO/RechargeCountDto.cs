using System;
using System.ComponentModel;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 次卡开卡用
    /// </summary>
    public class RechargeCountSearchReport
    {

        /// <summary>
        /// Search start time as an Int64 timestamp.
        /// </summary>
        public Int64 STime { set; get; }
        /// <summary>
        /// Search end time as an Int64 timestamp.
        /// </summary>
        public Int64 ETime { set; get; }
        /// <summary>
        /// Member card number filter.
        /// </summary>
        public string CardId { set; get; }
        /// <summary>
        /// Bill code filter.
        /// </summary>
        public string BillCode { set; get; }
        /// <summary>
        /// Shop filter.
        /// </summary>
        public string ShopId { get; set; }
        /// <summary>
        /// Count item name filter.
        /// </summary>
        public string CountName { set; get; }
        /// <summary>
        /// Size filter. It is kept as a string, like SizeNum below.
        /// </summary>
        public string Size { set; get; }

        /// <summary>
        /// 次数
        /// </summary>
        public string SizeNum { set; get; }

    }
    /// <summary>
    /// 套次卡开卡
    /// </summary>
    public class RechargeCountReport
    {
        /// <summary>
        /// Row key. It has no Description attribute.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 单据编码
        /// </summary>
        [Description("单据编码")]
        public string BillCode { get; set; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        [Description("会员卡号")]
        public string CardID { get; set; }

        /// <summary>
        /// 会员姓名
        /// </summary>
        [Description("会员姓名")]
        public string CardName { get; set; }
        /// <summary>
        /// 所属门店
        /// </summary>
        [Description("所属门店")]
        public string MemShopName { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        [Description("商品编码")]
        public string GoodsCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        [Description("商品名称")]
        public string GoodsName { get; set; }
        /// <summary>
        /// 充次数量
        /// </summary>
        [Description("充次数量")]
        public string Number { get; set; }
        /// <summary>
        /// 充次金额
        /// </summary>
        [Description("充次金额")]
        public string TotalMoney { get; set; }
        /// <summary>
        /// 优惠券优惠金额
        /// </summary>
        [Description("优惠券优惠金额")]
        public decimal CouponAmount { get; set; }

        /// <summary>
        /// 其它优惠金额
        /// </summary>
        [Description("其它优惠金额")]
        public decimal DiscountAmount { get; set; }
        /// <summary>
        /// 操作员
        /// </summary>
        [Description("操作员")]
        public string UserName { get; set; }
        /// <summary>
        /// 门店
        /// </summary>
        [Description("门店")]
        public string ShopName { get; set; }
        /// <summary>
        /// 充次时间
        /// </summary>
        [Description("充次时间")]
        public string CreateTime { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Description("备注")]
        public string Remark { get; set; }
        /// <summary>
        /// Member deletion status from the query. It is excluded through IgnoreAttribute, so it
        /// never appears as an export column.
        /// </summary>
        [Description("会员删除状态")]
        [Common.Core.IgnoreAttribute]
        public int MemDelStatus { get; set; }
        /// <summary>
        /// 是否限次，存查询结果
        /// </summary>
        [Description("是否限次")]
        [Common.Core.IgnoreAttribute]
        public int IsLimit { get; set; }
    }
    /// <summary>
    /// 次卡开卡返回用
    /// </summary>
    public class RechargeCountListDto
    {
        /// <summary>
        /// 商品Id
        /// </summary>
        public string GoodsID { set; get; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { set; get; }
        /// <summary>
        /// 剩余次数
        /// </summary>
        public decimal Number { set; get; }
        /// <summary>
        /// 总次数
        /// </summary>
        public decimal TotalNum { set; get; }
        /// <summary>
        /// 截止日期
        /// </summary>
        public Int64 PassDate { get; set; }
        /// <summary>
        /// 限次
        /// </summary>
        public int IsLimit { get; set; }

    }
    /// <summary>
    /// 次卡使用记录
    /// </summary>
    public class OrderByCountDto
    {
        /// <summary>
        /// 主键
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 剩余次数
        /// </summary>
        public decimal Number { get; set; }
        /// <summary>
        /// 总次数
        /// </summary>
        public decimal TotalNum { get; set; }
        /// <summary>
        /// 使用时间/撤单时间
        /// </summary>
        public string CreateTime { set; get; }
        /// <summary>
        /// 截止日期
        /// </summary>
        public string PassDate { get; set; }
        /// <summary>
        /// 使用类型
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// 限次
        /// </summary>
        public int IsLimit { get; set; }

    }
    /// <summary>
    /// 查询会员卡临
    /// </summary>
    public class CoungCardDto
    {
        /// <summary>
        /// Record key.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 会员Id
        /// </summary>
        public string MemID { set; get; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardID { set; get; }
        /// <summary>
        /// 会员姓名
        /// </summary>
        public string CardName { set; get; }
        /// <summary>
        /// 手机号码
        /// </summary>
        public string Mobile { set; get; }
        /// <summary>
        /// 次卡项目名称
        /// </summary>
        public string GoodsName { set; get; }
        /// <summary>
        /// 总次数
        /// </summary>
        public decimal TotalNum { get; set; }
        /// <summary>
        /// 剩余次数
        /// </summary>
        public decimal UsesNum { get; set; }
        /// <summary>
        /// Remaining count on the account. UsesNum above holds the count already used, even though
        /// its own comment says remaining; the export model labels them that way.
        /// </summary>
        public decimal Number { get; set; }
        /// <summary>
        /// 限次
        /// </summary>
        public int IsLimit { get; set; }
        /// <summary>
        /// 充次时间
        /// </summary>
        public string CreateTime { set; get; }
        /// <summary>
        /// 次卡有效期
        /// </summary>
        public string PassDate { get; set; }
    }
    /// <summary>
    /// 导出用
    /// </summary>
    public class ExcelCoungCardDto
    {
        /// <summary>
        /// Record key. Unlike MemID and IsLimit, it carries neither a Description nor an Ignore
        /// attribute.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 会员Id
        /// </summary>
        [Common.Core.Ignore]
        public string MemID { set; get; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        [Description("会员卡号")]
        public string CardID { set; get; }
        /// <summary>
        /// 会员姓名
        /// </summary>
        [Description("会员姓名")]
        public string CardName { set; get; }
        /// <summary>
        /// 手机号码
        /// </summary>
        [Description("手机号")]
        public string Mobile { set; get; }
        /// <summary>
        /// 次卡项目名称
        /// </summary>
        [Description("次卡项目名称")]
        public string GoodsName { set; get; }
        /// <summary>
        /// 总次数
        /// </summary>
        [Description("总次数")]
        public string TotalNum { get; set; }
        /// <summary>
        /// 剩余次数
        /// </summary>
        [Description("已使用次数")]
        public string UsesNum { get; set; }
        /// <summary>
        /// 账户次数
        /// </summary>
        [Description("剩余次数")]
        public string Number { get; set; }
        /// <summary>
        /// 限次
        /// </summary>
        [Common.Core.Ignore]
        public int IsLimit { get; set; }
        /// <summary>
        /// 充次时间
        /// </summary>
        [Description("充次时间")]
        public string CreateTime { set; get; }
        /// <summary>
        /// 次卡有效期
        /// </summary>
        [Description("有效期")]
        public string PassDate { get; set; }
    }
    /// <summary>
    /// 卡项汇总用
    /// </summary>
    public class SumCountCardDto
    {
        /// <summary>
        /// Summed total count. It is a string, so it reaches the caller already formatted.
        /// </summary>
        public string sumTotalNum { set; get; }
        /// <summary>
        /// Summed used count, formatted as a string.
        /// </summary>
        public string sumUseCount { set; get; }
        /// <summary>
        /// Summed remaining count, formatted as a string.
        /// </summary>
        public string sumNumber { set; get; }
    }
}
