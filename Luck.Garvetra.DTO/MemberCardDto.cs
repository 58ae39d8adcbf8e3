using Luck.Common.Core;
using Luck.Common.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    ///基本信息
    /// </summary>
    public class MemberCardDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 卡号
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// 会员名称
        /// </summary>
        public string CardName { get; set; }
        /// <summary>
        /// 手机号
        /// </summary>
        public string Mobile { get; set; }
        /// <summary>
        /// 等级
        /// </summary>
        public string LevelID { get; set; }
        /// <summary>
        /// 门店
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        public string PassWord { get; set; }

        /// <summary>
        /// 性别
        /// </summary>
        public int Sex { get; set; }
        /// <summary>
        /// 身份证
        /// </summary>
        public string IdentityCode { get; set; }

        /// <summary>
        /// 生日类别
        /// </summary>
        public int BirthdayType { get; set; }
        /// <summary>
        /// 年
        /// </summary>
        public int BirthdayYear { get; set; }
        /// <summary>
        /// 月
        /// </summary>
        public int BirthdayMonth { get; set; }
        /// <summary>
        /// 日
        /// </summary>
        public int BirthdayDay { get; set; }

        /// <summary>
        /// 状态[1正常0冻结2挂失3注销4二维码]
        /// </summary>
        public int State { get; set; }
        /// <summary>
        /// 过期时间
        /// </summary>
        public long PassDate { get; set; }
        /// <summary>
        /// 推荐人ID
        /// </summary>
        public string Referer { get; set; }
        /// <summary>
        /// 推荐人卡号
        /// </summary>
        public string RefererCardID { get; set; }
        /// <summary>
        /// 推荐人姓名
        /// </summary>
        public string RefererName { get; set; }
        /// <summary>
        /// 上级推荐人列表 |分隔
        /// </summary>
        public string ExtTree { get; set; }
        /// <summary>
        /// 员工
        /// </summary>
        public string Staff { get; set; }
        /// <summary>
        /// 员工名称
        /// </summary>
        public string StaffName { get; set; }
        /// <summary>
        /// 地址
        /// </summary>
        public string Address { get; set; }
        /// <summary>
        /// 头像
        /// </summary>
        public string Avatar { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 售卡工本费
        /// </summary>
        public decimal CardMoney { get; set; }
        /// <summary>
        /// 车辆车牌
        /// </summary>
        public string PlateNumber { get; set; }

        /// <summary>
        /// 注册来源
        /// </summary>
        public int RegSource { get; set; }
        /// <summary>
        /// 卡面号
        /// </summary>
        public string OutCardID { get; set; }
        /// <summary>
        ///  等级名称
        /// </summary>
        public string LevelName { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }

        /// <summary>
        /// 是否绑定微信
        /// </summary>
        public int IsBindWeChat { get; set; }

        /// <summary>
        /// 余额账户
        /// </summary>
        public decimal Money { get; set; }
        /// <summary>
        /// 赠送账户
        /// </summary>
        public decimal GiveMoney { get; set; }
        /// <summary>
        /// 汽油账户
        /// </summary>
        public decimal PetrolMoney { get; set; }
        /// <summary>
        /// 柴油账户
        /// </summary>
        public decimal DieselOilMoney { get; set; }
        /// <summary>
        /// 天然气账户
        /// </summary>
        public decimal NaturalGasMoney { get; set; }
        /// <summary>
        /// 积分账户
        /// </summary>
        public decimal Point { get; set; }

        /// <summary>
        /// 累计充值
        /// </summary>
        public decimal TotalPay { get; set; }
        /// <summary>
        /// 累计积分
        /// </summary>
        public decimal TotalPoint { get; set; }
        /// <summary>
        /// 累计消费
        /// </summary>
        public decimal TotalBuy { get; set; }
        /// <summary>
        /// 累计充次
        /// </summary>
        public decimal TotalCount { get; set; }
        /// <summary>
        /// 剩余次数
        /// </summary>
        public decimal RemainingCount { get; set; }
        /// <summary>
        ///  开卡操作员ID
        /// </summary>
        public string CreateUid { get; set; }
        /// <summary>
        /// 开卡操作员
        /// </summary>
        public string CreateUserName { get; set; }
        /// <summary>
        /// 开卡时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 最后消费时间
        /// </summary>
        public long LastConsumeTime { get; set; }

        /// <summary>
        /// 自定义字段集合
        /// </summary>
        public List<MemCustomField> MemCustomField { get; set; }

        /// <summary>
        /// 会员标签集合
        /// </summary>
        public List<MemListTagDto> MemListTag { get; set; }

        /// <summary>
        /// 等级标识
        /// </summary>
        public string LevelIdentifying { get; set; }

        /// <summary>
        /// 会员未用积分
        /// </summary>
        public int SwingCardPoint { get; set; }
    }


    /// <summary>
    /// 主卡列表数据
    /// </summary>
    public class SumMemberDto
    {
        /// <summary>
        /// 余额账户
        /// </summary>
        public decimal totalMoney { get; set; }
        /// <summary>
        /// 赠送账户
        /// </summary>
        public decimal totalGiveMoney { get; set; }
        /// <summary>
        /// 汽油账户
        /// </summary>
        public decimal totalPetrolMoney { get; set; }
        /// <summary>
        /// 柴油账户
        /// </summary>
        public decimal totalDieselOilMoney { get; set; }
        /// <summary>
        /// 天然气账户
        /// </summary>
        public decimal totalNaturalGasMoney { get; set; }
        /// <summary>
        /// 积分账户
        /// </summary>
        public decimal totalPoint { get; set; }
        /// <summary>
        /// 售卡工本费
        /// </summary>
        public decimal totalCardMoney { get; set; }
        /// <summary>
        /// 累计消费
        /// </summary>
        public decimal totalBuy { get; set; }
        /// <summary>
        /// 累计积分
        /// </summary>
        public decimal totalSumPoint { get; set; }
    }

    /// <summary>
    /// 基本信息
    /// </summary>
    public class ExelMemberCardDto
    {
        /// <summary>
        /// ID
        /// </summary>
        [Description("会员ID")]
        public string Id { get; set; }

        /// <summary>
        /// 卡号
        /// </summary>
        [Description("会员卡号")]
        public string CardID { get; set; }
        /// <summary>
        /// 会员名称
        /// </summary>
        [Description("会员名称")]
        public string CardName { get; set; }
        /// <summary>
        /// 手机号
        /// </summary>
        [Description("手机号")]
        public string Mobile { get; set; }
        /// <summary>
        /// 性别
        /// </summary>
        [Description("性别")]
        public string Sexs { get; set; }
        /// <summary>
        /// 身份证
        /// </summary>
        [Description("身份证号")]
        public string IdentityCode { get; set; }
        /// <summary>
        /// 生日类别
        /// </summary>
        [Description("生日类型")]
        public string BirthdayTypes { get; set; }
        /// <summary>
        /// 生日
        /// </summary>
        [Description("生日")]
        public string Birthdays { get; set; }
        /// <summary>
        /// 状态[1正常0冻结2挂失3注销4二维码]
        /// </summary>
        [Description("状态")]
        public string States { get; set; }
        /// <summary>
        /// 过期时间
        /// </summary>
        [Description("过期时间")]
        public long PassDate { get; set; }
        /// <summary>
        /// 推荐人卡号
        /// </summary>
        [Description("推荐人卡号")]
        public string RefererCardID { get; set; }
        /// <summary>
        /// 推荐人姓名
        /// </summary>
        [Description("推荐人姓名")]
        public string RefererName { get; set; }
        /// <summary>
        /// 上级推荐人列表 |分隔
        /// </summary>
        [Ignore()]
        [Description("上级推荐人列表 |分隔")]
        public string ExtTree { get; set; }
        /// <summary>
        /// 员工
        /// </summary>
        [Description("提成员工姓名")]
        public string StaffName { get; set; }
        /// <summary>
        /// 地址
        /// </summary>
        [Description("家庭住址")]
        public string Address { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Description("备注")]
        public string Remark { get; set; }
        /// <summary>
        /// 售卡工本费
        /// </summary>
        [Description("售卡工本费")]
        public decimal CardMoney { get; set; }
        /// <summary>
        /// 车辆车牌
        /// </summary>
        [Description("车牌号")]
        public string PlateNumber { get; set; }
        /// <summary>
        /// 卡面号
        /// </summary>
        [Description("卡面号")]
        public string OutCardID { get; set; }
        /// <summary>
        ///  等级名称
        /// </summary>
        [Description("等级名称")]
        public string LevelName { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        [Description("门店名称")]
        public string ShopName { get; set; }
        /// <summary>
        /// 是否绑定微信
        /// </summary>
        [Description("是否绑定微信")]
        public string IsBindWeChats { get; set; }

        /// <summary>
        /// 余额账户
        /// </summary>
        [Description("余额账户")]
        public decimal Money { get; set; }
        /// <summary>
        /// 赠送账户
        /// </summary>
        [Description("赠送账户")]
        public decimal GiveMoney { get; set; }
        /// <summary>
        /// 汽油账户
        /// </summary>
        [Description("汽油账户")]
        public decimal PetrolMoney { get; set; }
        /// <summary>
        /// 柴油账户
        /// </summary>
        [Description("柴油账户")]
        public decimal DieselOilMoney { get; set; }
        /// <summary>
        /// 天然气账户
        /// </summary>
        [Description("天然气账户")]
        public decimal NaturalGasMoney { get; set; }
        /// <summary>
        /// 积分账户
        /// </summary>
        [Description("积分账户")]
        public decimal Point { get; set; }

        /// <summary>
        /// 累计充值
        /// </summary>
        [Description("累积充值")]
        public decimal TotalPay { get; set; }
        /// <summary>
        /// 累计积分
        /// </summary>
        [Description("累积积分")]
        public decimal TotalPoint { get; set; }
        /// <summary>
        /// 累计消费
        /// </summary>
        [Description("累积消费")]
        public decimal TotalBuy { get; set; }
        /// <summary>
        /// 累计充次
        /// </summary>
        [Description("累积充次")]
        public decimal TotalCount { get; set; }
        /// <summary>
        /// 剩余次数
        /// </summary>
        [Description("剩余次数")]
        public decimal RemainingCount { get; set; }
        /// <summary>
        /// 开卡操作员
        /// </summary>
        [Description("开卡操作员")]
        public string CreateUserName { get; set; }
        /// <summary>
        /// 开卡时间
        /// </summary>
        [Description("开卡时间")]
        public long CreateTime { get; set; }
        /// <summary>
        /// 最后消费时间
        /// </summary>
        [Description("最后消费时间")]
        public long LastConsumeTime { get; set; }

        /// <summary>
        /// 自定义字段集合
        /// </summary>
        public List<MemCustomFieldExecl> MemCustomField { get; set; }
    }
    /// <summary>
    /// 自定义字段
    /// </summary>
    public class MemCustomFieldExecl
    {
        /// <summary>
        /// 编码
        /// </summary>
        public string FieldId { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string FieldName { get; set; }
        /// <summary>
        /// 值
        /// </summary>
        public string FieldValue { get; set; }
    }

    /// <summary>
    /// 自定义字段
    /// </summary>
    public class MemCustomField
    {
        /// <summary>
        /// 编码
        /// </summary>
        public string FieldId { get; set; }
        /// <summary>
        /// 值
        /// </summary>
        public string FieldValue { get; set; }
    }
    /// <summary>
    /// 推荐人
    /// </summary>
    public class MemRefererDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 卡号
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// 会员名称
        /// </summary>
        public string CardName { get; set; }
    }


    /// <summary>
    /// 会员证信息（会员登录）
    /// </summary>
    public class MemCardInfoDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// 会员名称
        /// </summary>
        public string CardName { get; set; }
        /// <summary>
        /// 会员等级
        /// </summary>
        public string Level { get; set; }
        /// <summary>
        /// 手机号
        /// </summary>
        public string Mobile { get; set; }
        /// <summary>
        /// 状态[1正常0冻结2挂失3注销4二维码]
        /// </summary>
        public int State { get; set; }
        /// <summary>
        /// 性别
        /// </summary>
        public int Sex { get; set; }
        /// <summary>
        /// 头像
        /// </summary>
        public string Avatar { get; set; }
        /// <summary>
        /// 地址
        /// </summary>
        public string Address { get; set; }
    }
    /// <summary>
    /// Search filter with the same conventions as MemberFilterDto, but the date bounds are strings.
    /// Callers must parse them.
    /// </summary>
    public class SearchMemCardDto
    {
        /// <summary>
        /// Sex starts at -1, meaning "any", because 0 is a real sex value.
        /// </summary>
        public SearchMemCardDto()
        {
            // Without this default every search would filter on sex 0.
            Sex = -1;
        }
        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// 会员名称
        /// </summary>
        public string CardName { get; set; }
        /// <summary>
        /// 会员生日月份
        /// </summary>
        public int BirthdayMonth { get; set; }
        /// <summary>
        /// 门店
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 操作员
        /// </summary>
        public string CreateUid { get; set; }
        /// <summary>
        /// 开卡时间-开始
        /// </summary>
        public string CreateTime_BTime { get; set; }
        /// <summary>
        /// 开卡时间-结束
        /// </summary>
        public string CreateTime_ETime { get; set; }
        /// <summary>
        /// 过期时间-开始 
        /// </summary>
        public string PassDate_BTime { get; set; }
        /// <summary>
        /// 过期时间-结束
        /// </summary>
        public string PassDate_ETime { get; set; }

        /// <summary>
        /// 等级
        /// </summary>
        public string Level { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public int State { get; set; }
        /// <summary>
        /// 性别
        /// </summary>
        public int Sex { get; set; }
        /// <summary>
        /// 车牌
        /// </summary>
        public string PlateNumber { get; set; }
        /// <summary>
        /// 积分范围类型
        /// </summary>
        public int Point_Opt { get; set; }
        /// <summary>
        /// 积分
        /// </summary>
        public decimal Point { get; set; }
        /// <summary>
        /// 金额范围类型
        /// </summary>
        public int Money_Opt { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public decimal Money { get; set; }

        /// <summary>
        /// 累计消费范围类型
        /// </summary>
        public int TotalBuy_Opt { get; set; }
        /// <summary>
        /// 累计消费
        /// </summary>
        public decimal TotalBuy { get; set; }
        /// <summary>
        /// 累计充值范围类型
        /// </summary>
        public int TotalPay_Opt { get; set; }
        /// <summary>
        /// 累计充值
        /// </summary>
        public decimal TotalPay { get; set; }
        /// <summary>
        /// 是否绑定微信
        /// </summary>
        public int WxIsBind { get; set; } = -1;
        /// <summary>
        /// 会员标签ID
        /// </summary>
        public string MemTag { get; set; }


        /// <summary>
        /// 到店数
        /// </summary>
        public int ArriveDay { get; set; }
        /// <summary>
        /// 推荐人
        /// </summary>
        public string Referer { get; set; }
        /// <summary>
        /// 身份证号
        /// </summary>
        public string IdentityCode { get; set; }
    }


    /// <summary>
    /// Lookup keys for one member: id, card, mobile and ID card.
    /// </summary>
    public class YZMemCardDto
    {
        /// <summary>
        /// 会员ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 卡号
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// 手机号
        /// </summary>
        public string Mobile { get; set; }
        /// <summary>
        /// 身份证
        /// </summary>
        public string IdentityCode { get; set; }
    }


    /// <summary>
    /// Adds the card password to the shared WeChat card data.
    /// </summary>
    public class WeChatMemCardPwdDto : WeChatMemCardDto
    {
        /// <summary>
        /// 密码
        /// </summary>
        public string PassWord { get; set; }
    }

    /// <summary>
    /// Adds discount and member-price settings to the shared WeChat card data.
    /// </summary>
    public class WeChatMemCardInfoDto : WeChatMemCardDto
    {
        /// <summary>
        /// 卡折扣
        /// </summary>
        public decimal DiscountPercent { get; set; }

        /// <summary>
        /// 分类折扣规则
        /// </summary>
        public string ClassDiscountRules { get; set; }

        /// <summary>
        /// 是否享受优惠[0不享受1享受]
        /// </summary>
        public int IsEnjoyMemberPrice { get; set; }
    }

    /// <summary>
    /// Shared card data for the WeChat-facing types.
    /// </summary>
    public class WeChatMemCardDto
    {
        /// <summary>
        /// Id, CardID and CompID keep their short inline comments.
        /// </summary>
        public string Id { get; set; }//ID
        public string CardID { get; set; }//会员卡号
        public string CompID { get; set; }//公司ID
        /// <summary>
        /// 状态[1正常0冻结2挂失3注销4二维码]
        /// </summary>
        public int State { get; set; }
        /// <summary>
        /// 会员卡号名称
        /// </summary>
        public string CardName { get; set; }
        /// <summary>
        /// 推荐人名称
        /// </summary>
        public string RefererName { get; set; }
        /// <summary>
        /// 头像
        /// </summary>
        public string Avatar { get; set; }
        /// <summary>
        /// 等级名称
        /// </summary>
        public string LevelName { get; set; }
        /// <summary>
        /// 售卡工本费
        /// </summary>
        public decimal SaleMoney { get; set; }
        /// <summary>
        /// 余额账户
        /// </summary>
        public decimal Money { get; set; }
        /// <summary>
        /// 赠送账户
        /// </summary>
        public decimal GiveMoney { get; set; }
        /// <summary>
        /// 汽油账户
        /// </summary>
        public decimal PetrolMoney { get; set; }
        /// <summary>
        /// 柴油账户
        /// </summary>
        public decimal DieselOilMoney { get; set; }
        /// <summary>
        /// 天然气账户
        /// </summary>
        public decimal NaturalGasMoney { get; set; }
        /// <summary>
        /// 积分账户
        /// </summary>
        public decimal Point { get; set; }
        /// <summary>
        /// Carries no doc comment. It is the level id, with LevelName alongside.
        /// </summary>
        public string LevelID { get; set; }
        public string Mobile { get; set; }


        /// <summary>
        /// 过期时间
        /// </summary>
        public long PassDate { get; set; }


        /// <summary>
        /// 等级标识
        /// </summary>
        public string LevelIdentifying { get; set; }

    }

    /// <summary>
    /// State, SaleMoney and LevelIdentifying redeclare the base properties with the same names. The
    /// base and derived copies are separate storage, so which one is read or written depends on the
    /// static type used.
    /// </summary>
    public class WxWeChatMemCardDto : WeChatMemCardDto
    {
        /// <summary>
        /// 累计充值
        /// </summary>
        public decimal TotalPay { get; set; }
        /// <summary>
        /// 累计积分
        /// </summary>
        public decimal TotalPoint { get; set; }
        /// <summary>
        /// 累计消费
        /// </summary>
        public decimal TotalBuy { get; set; }
        /// <summary>
        /// 状态[1正常0冻结2挂失3注销4二维码]
        /// </summary>
        public int State { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 售卡工本费
        /// </summary>
        public decimal SaleMoney { get; set; }

        /// <summary>
        /// 等级标识
        /// </summary>
        public string LevelIdentifying { get; set; }
    }

    /// <summary>
    /// One referred member in a referrer's list.
    /// </summary>
    public class RefererListDto
    {
        /// <summary>
        /// 卡号
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// 姓名
        /// </summary>
        public string CardName { get; set; }
        /// <summary>
        /// 手机号
        /// </summary>
        public string Mobile { get; set; }
        /// <summary>
        /// 开卡时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 头像
        /// </summary>
        public string Avatar { get; set; }
    }

    /// <summary>
    /// Level and discount data for one card.
    /// </summary>
    public class WeChatMemCardLevelDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 卡号
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// 等级ID
        /// </summary>
        public string LevelID { get; set; }
        /// <summary>
        /// 等级名称
        /// </summary>
        public string LevelName { get; set; }
        /// <summary>
        /// 卡折扣
        /// </summary>
        public decimal DiscountPercent { get; set; }

        /// <summary>
        /// 分类折扣规则
        /// </summary>
        public string ClassDiscountRules { get; set; }

        /// <summary>
        /// 是否享受优惠[0不享受1享受]
        /// </summary>
        public int IsEnjoyMemberPrice { get; set; }
    }

    /// <summary>
    /// Carries only a remark text.
    /// </summary>
    public class MemLevelRemark
    {
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
    }


    /// <summary>
    /// Filter for collecting mobile numbers. Nullable State and BirthdayMonth mean "no filter" when
    /// null. The long time bounds follow the same convention as the quick-lookup input.
    /// </summary>
    public class MemberMobilesFilterDto
    {
        /// <summary>
        /// 状态
        /// </summary>
        public int? State { get; set; }
        /// <summary>
        /// 等级
        /// </summary>
        public string LevelID { get; set; }
        /// <summary>
        /// 门店
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 生日月份
        /// </summary>
        public int? BirthdayMonth { get; set; }
        /// <summary>
        /// 过期时间-开始
        /// </summary>
        public long PassDate_BTime { get; set; }
        /// <summary>
        /// 过期时间-结束
        /// </summary>
        public long PassDate_ETime { get; set; }
        /// <summary>
        /// 开卡时间-开始
        /// </summary>
        public long CreateTime_BTime { get; set; }
        /// <summary>
        /// 开卡时间-结束
        /// </summary>
        public long CreateTime_ETime { get; set; }
    }

    /// <summary>
    /// One mobile number per row.
    /// </summary>
    public class MemberMobilesDto
    {
        /// <summary>
        /// 手机号
        /// </summary>
        public string Mobile { get; set; }
    }


    /// <summary>
    /// 智能门禁会员卡信息
    /// </summary>
    public class WxMemCardDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// 会员卡号名称
        /// </summary>
        public string CardName { get; set; }
        /// <summary>
        /// 头像
        /// </summary>
        public string Avatar { get; set; }
        /// <summary>
        /// 余额账户
        /// </summary>
        public decimal Money { get; set; }
        /// <summary>
        /// 积分账户
        /// </summary>
        public decimal Point { get; set; }
        /// <summary>
        /// 手机号
        /// </summary>
        public string Mobile { get; set; }
    }

    /// <summary>
    /// 基本信息
    /// </summary>
    public class BirthDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 会员名称
        /// </summary>
        public string CardName { get; set; }
        /// <summary>
        /// 手机号
        /// </summary>
        public string Mobile { get; set; }
        /// <summary>
        /// 性别
        /// </summary>
        public int Sex { get; set; }
        /// <summary>
        /// 生日类别
        /// </summary>
        public int BirthdayType { get; set; }
        /// <summary>
        /// 年
        /// </summary>
        public int BirthdayYear { get; set; }
        /// <summary>
        /// 月
        /// </summary>
        public int BirthdayMonth { get; set; }
        /// <summary>
        /// 日
        /// </summary>
        public int BirthdayDay { get; set; }
    }

    /// <summary>
    /// One custom-field filter: field id and the value to match.
    /// </summary>
    public class MemberCustomFieldsFilter
    {
        /// <summary>
        /// 自定义字段ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 自定义字段值
        /// </summary>
        public string Value { get; set; }
    }

    /// <summary>
    /// Minimal card data returned after WeChat registration.
    /// </summary>
    public class WeChatCardRegisterDto
    {
        public string Id { get; set; }
        public string CardID { get; set; }
        public string CardName { get; set; }
        public string Avatar { get; set; }
    }

    /// <summary>
    /// 基础MemCard类
    /// </summary>
    public class MemCardBaseDto
    {
        /// <summary>
        /// Smallest member identity shared by other calls.
        /// </summary>
        public string MemId { get; set; }
        public string Mobile { get; set; }
        public string CardID { get; set; }
        public string CardName { get; set; }

    }

    /// <summary>
    /// 支付宝用户－会员基本信息DTO
    /// </summary>
    public class MemberCardInfoForAlipayDualDto
    {
        /// <summary>
        /// 会员ID
        /// </summary>
        public String MemId { get; set; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        public String CardID { get; set; }
    }

}
