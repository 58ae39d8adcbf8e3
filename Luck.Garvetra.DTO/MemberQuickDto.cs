using Luck.Common.Extensions;
using Luck.Garvetra.Domain;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Minimal member row: id, card, name and mobile only.
    /// </summary>
    public class MemberByTable
    {
        /// <summary>
        /// ID
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 卡号
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string CardName { get; set; }
        /// <summary>
        /// 手机号
        /// </summary>
        public string Mobile { get; set; }
    }

    /// <summary>
    /// Quick lookup from a point of sale. SearchCriteria is one free-text value matched against
    /// card id, plate, mobile or name.
    /// </summary>
    public class MemberQuickInputDto
    {
        /// <summary>
        /// The defaults are stated here so the intent shows: search main cards only, with the
        /// caller taken as the fuel terminal (0).
        /// </summary>
        public MemberQuickInputDto()
        {
            // 0 means sub-cards are not searched unless the caller asks.
            IsSearchDaughterCard = 0;
            // 0 is the fuel source in the CallSource code list.
            CallSource = 0;
        }
        /// <summary>
        /// 来源 默认0 0加油1超市2智能门禁3智慧树4智能充电桩
        /// </summary>
        public int CallSource { get; set; }
        /// <summary>
        /// 卡ID、车牌号、手机号、姓名
        /// </summary>
        public string SearchCriteria { get; set; }
        /// <summary>
        /// 是否查询子卡（0否1是）
        /// </summary>
        public int IsSearchDaughterCard { get; set; }
        /// <summary>
        /// 会员类型[0非贷记卡会员1贷记卡会员]
        /// </summary>
        public int Type { get; set; }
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
        /// <summary>
        /// 是否根据卡ID精准匹配
        /// </summary>
        public int IsSearchByCardId { get; set; }
    }
    /// <summary>
    /// Quick-lookup result. The birthday fields are read from storage but kept out of JSON; only
    /// the derived IsBirthday is sent.
    /// </summary>
    public class MemberQuickDto
    {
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
        /// 车牌号
        /// </summary>
        public string PlateNumber { get; set; }
        /// <summary>
        /// 手机号
        /// </summary>
        public string Mobile { get; set; }
        /// <summary>
        /// 会员等级ID
        /// </summary>
        public string LevelID { get; set; }
        /// <summary>
        /// 会员等级名称
        /// </summary>
        public string LevelName { get; set; }
        /// <summary>
        /// 余额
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
        /// 积分
        /// </summary>
        public decimal Point { get; set; }

        /// <summary>
        /// 头像
        /// </summary>
        public string Avatar { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        public string PassWord { get; set; }
        /// <summary>
        /// 剩余次数
        /// </summary>
        public decimal RemainingCount { get; set; }
        /// <summary>
        /// 卡折扣
        /// </summary>
        public decimal DiscountPercent { get; set; }

        /// <summary>
        /// 分类折扣规则
        /// </summary>
        public string ClassDiscountRules { get; set; }

        /// <summary>
        /// 充值积分比例
        /// </summary>
        public decimal PointPercent { get; set; }
        /// <summary>
        /// 状态[1正常0冻结2挂失3注销4二维码]
        /// </summary>
        public int State { get; set; }


        /// <summary>
        /// 0 means the stored date is Gregorian and is turned into a lunar month and day before
        /// comparing. Any other value compares the stored month and day directly.
        /// </summary>
        [JsonIgnore]
        public int BirthdayType { get; set; }
        [JsonIgnore]
        public int BirthdayYear { get; set; }
        [JsonIgnore]
        public int BirthdayMonth { get; set; }
        [JsonIgnore]
        public int BirthdayDay { get; set; }

        /// <summary>
        /// 是否生日[0不是1是]
        /// </summary>
        public int IsBirthday
        {
            get
            {
                // The date parse and the lunar conversion can throw, for example on Feb 30 or a
                // year outside the lunisolar calendar's range. Any failure means "not birthday".
                try
                {
                    // A zero in any part means the birthday is unset. The year is required even
                    // for the direct month/day comparison.
                    if (BirthdayYear == 0 || BirthdayMonth == 0 || BirthdayDay == 0)
                    {
                        return 0;
                    }
                    int BirthdayMonths = BirthdayMonth;
                    int BirthdayDays = BirthdayDay;
                    int NowMonths = DateTime.Now.Month;
                    int NowDays = DateTime.Now.Day;
                    // Type 0: the stored Gregorian date gives the lunar birthday. For example,
                    // 2000-2-5 is lunar month 1, day 1. That lunar month and day are then compared
                    // with today's lunar month and day.
                    if (BirthdayType == 0)
                    {
                        // DateTime.Parse follows the current culture. The "Y-M-D" text relies on
                        // that culture accepting the order.
                        DateTime dt = DateTime.Parse(BirthdayYear + "-" + BirthdayMonth + "-" + BirthdayDay);
                        ChineseLunisolarCalendar ChineseData = new ChineseLunisolarCalendar();
                        BirthdayDays = ChineseData.GetDayOfMonth(dt);
                        // In a year with a leap month, GetMonth numbers 1 to 13. Months after the
                        // leap month are one higher than their usual number.
                        BirthdayMonths = ChineseData.GetMonth(dt);
                        NowDays = ChineseData.GetDayOfMonth(DateTime.Now);
                        NowMonths = ChineseData.GetMonth(DateTime.Now);
                    }
                    // Today's month and day come from DateTime.Now, the local Gregorian date,
                    // turned into lunar ones for type 0.
                    if (BirthdayMonths == NowMonths)
                    {
                        if (BirthdayDays == NowDays)
                        {
                            return 1;
                        }
                    }
                    return 0;
                }
                catch
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// 门店
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 过期时间
        /// </summary>
        public long PassDate { get; set; }
        /// <summary>
        /// 开卡时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        ///  性别
        /// </summary>
        public int Sex { get; set; }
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
        /// 是否享受优惠[0不享受1享受]
        /// </summary>
        public int IsEnjoyMemberPrice { get; set; }

        /// <summary>
        /// 等级标识
        /// </summary>
        public string LevelIdentifying { get; set; }
    }

    /// <summary>
    /// Quick-lookup row that can be a main card or a sub-card. IsDaughterCard tells which, and the
    /// Dau* fields are filled only for sub-cards.
    /// </summary>
    public class DaughterCardMemberQuickDto : MemberQuickDto
    {
        /// <summary>
        /// 1主卡，2子卡
        /// </summary>
        public int IsDaughterCard { get; set; }
        /// <summary>
        /// 主卡ID
        /// </summary>
        public string DaughterID { get; set; }
        /// <summary>
        /// 子卡卡号
        /// </summary>
        public string DauCardID { get; set; }
        /// <summary>
        /// 子卡名称
        /// </summary>
        public string DauCardName { get; set; }
        /// <summary>
        /// 子卡车牌号
        /// </summary>
        public string DauPlateNumber { get; set; }
        /// <summary>
        /// 子卡过期时间
        /// </summary>
        public long DauPassDate { get; set; }
        /// <summary>
        /// 子卡是否启用密码[1开启0未开启]
        /// </summary>
        public int IsOpenPwd { get; set; }
        /// <summary>
        /// 子卡单次额度
        /// </summary>
        public decimal SingleQuota { get; set; }
        /// <summary>
        /// 子卡剩余额度
        /// </summary>
        public decimal SurplusQuota { get; set; }
        /// <summary>
        /// 子卡是否限制额度[1是0否]
        /// </summary>
        public int IsLimitQuota { get; set; }
        /// <summary>
        /// 是否已设置密码[1是0否]
        /// </summary>
        public int IsExistPwd { get; set; }
    }
    /// <summary>
    /// Client-facing quick-lookup result. IsBirthday is a plain value here and must be copied in
    /// from the computed one.
    /// </summary>
    public class MemberQuickOutDto
    {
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
        /// 手机号
        /// </summary>
        public string Mobile { get; set; }
        /// <summary>
        /// 车牌号
        /// </summary>
        public string PlateNumber { get; set; }
        /// <summary>
        /// 会员等级ID
        /// </summary>
        public string LevelID { get; set; }
        /// <summary>
        /// 会员等级名称
        /// </summary>
        public string LevelName { get; set; }
        /// <summary>
        /// 余额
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
        /// 积分
        /// </summary>
        public decimal Point { get; set; }

        /// <summary>
        /// 头像
        /// </summary>
        public string Avatar { get; set; }
        /// <summary>
        /// 剩余次数
        /// </summary>
        public decimal RemainingCount { get; set; }
        /// <summary>
        /// 卡折扣
        /// </summary>
        public decimal DiscountPercent { get; set; }
        /// <summary>
        /// 卡分类折扣
        /// </summary>
        public List<ClassDiscountRulesModel> ClassDiscountRulesList { get; set; }
        /// <summary>
        /// 充值积分比例
        /// </summary>
        public decimal PointPercent { get; set; }
        /// <summary>
        /// 状态[1正常0冻结2挂失3注销4二维码]
        /// </summary>
        public int State { get; set; }
        /// <summary>
        /// 是否生日[0不是1是]
        /// </summary>
        public int IsBirthday { get; set; }
        /// <summary>
        /// 门店
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 过期时间
        /// </summary>
        public long PassDate { get; set; }
        /// <summary>
        /// 开卡时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 开卡时间
        /// </summary>
        public string CreateTimeCh
        {
            // Formatted open time for display.
            get
            {
                // 0 or less means no time is recorded. An empty string is returned rather than
                // formatting the epoch.
                if (CreateTime <= 0)
                    return "";
                return CreateTime.ToDateTimeStrByLong("yyyy-MM-dd HH:mm:ss");
            }

        }
        /// <summary>
        ///  性别
        /// </summary>
        public int Sex { get; set; }

        /// <summary>
        /// 是否已设置密码[1是0否]
        /// </summary>
        public int IsExistPwd { get; set; }

        /// <summary>
        /// 是否享受优惠[0不享受1享受]
        /// </summary>
        public int IsEnjoyMemberPrice { get; set; }
        /// <summary>
        /// Tag list. May be null when no tags were loaded.
        /// </summary>
        public List<MemListTagDto> MemListTag { get; set; }
    }

    /// <summary>
    /// Sub-card variant of the client-facing quick-lookup result. It adds the sub-card fields and
    /// the running totals.
    /// </summary>
    public class DaughterCardMemberQuickOutDto : MemberQuickOutDto
    {
        /// <summary>
        /// 1主卡，2子卡
        /// </summary>
        public int IsDaughterCard { get; set; }
        /// <summary>
        /// 主卡ID
        /// </summary>
        public string DaughterID { get; set; }
        /// <summary>
        /// 子卡卡号
        /// </summary>
        public string DauCardID { get; set; }
        /// <summary>
        /// 子卡名称
        /// </summary>
        public string DauCardName { get; set; }
        /// <summary>
        /// 子卡车牌号
        /// </summary>
        public string DauPlateNumber { get; set; }
        /// <summary>
        /// 子卡过期时间
        /// </summary>
        public long DauPassDate { get; set; }
        /// <summary>
        /// 子卡是否启用密码[1开启0未开启]
        /// </summary>
        public int IsOpenPwd { get; set; }
        /// <summary>
        /// 子卡单次额度
        /// </summary>
        public decimal SingleQuota { get; set; }
        /// <summary>
        /// 子卡剩余额度
        /// </summary>
        public decimal SurplusQuota { get; set; }
        /// <summary>
        /// 子卡是否限制额度[1是0否]
        /// </summary>
        public int IsLimitQuota { get; set; }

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
        /// 等级标识
        /// </summary>
        public string LevelIdentifying { get; set; }
    }
}
