using System;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Member list filter. The numeric fields default to 0, so a 0 filter value cannot be told
    /// apart from "not set".
    /// </summary>
    public class MemberFilterDto
    {
        /// <summary>
        /// Sex starts at -1, not 0, because 0 is a real sex value. -1 means "any".
        /// </summary>
        public MemberFilterDto()
        {
            // Leaving out this default would turn every search into a filter on sex 0.
            Sex = -1;
        }
        /// <summary>
        /// Int here, while the member Id in the output types is a string.
        /// </summary>
        public int Id { get; set; }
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
        /// 开卡时间-开始
        /// </summary>
        public DateTime? CreateTime_BTime { get; set; }
        /// <summary>
        /// 开卡时间-结束
        /// </summary>
        public DateTime? CreateTime_ETime { get; set; }
        /// <summary>
        /// 过期时间-开始
        /// </summary>
        public DateTime? PassDate_BTime { get; set; }
        /// <summary>
        /// 过期时间-结束
        /// </summary>
        public DateTime? PassDate_ETime { get; set; }
        /// <summary>
        /// 会员类型[0非贷记卡会员1贷记卡会员]
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 是否临时会员[0否1是]
        /// </summary>
        public int TempCode { get; set; }

        /// <summary>
        /// 排除的卡ID
        /// </summary>
        public string delID { get; set; }
        /// <summary>
        /// 卡等级限制
        /// </summary>
        public string RoleId { get; set; }
        /// <summary>
        /// 公司名
        /// </summary>
        public string MasterName { get; set; }
        /// <summary>
        /// Carries no doc comment. It is used as a plate-number filter like the other string
        /// filters.
        /// </summary>
        public string PlateNumber { get; set; }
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
        /// Referrer filter. Same convention as the other optional string filters.
        /// </summary>
        public string Referer { get; set; }
        /// <summary>
        /// ID-card filter. Same convention as the other optional string filters.
        /// </summary>
        public string IdentityCode { get; set; }
    }
}
