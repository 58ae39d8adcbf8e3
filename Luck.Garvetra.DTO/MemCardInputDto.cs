using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Card registration and edit input. The validator skips null and empty strings for
    /// RegularExpression attributes, so only CardID is mandatory. CardID allows 1–20 letters or
    /// digits, so "A123" passes. CardName allows 1–20 characters from the listed CJK and symbol
    /// ranges plus letters, digits, underscore and middle dot. PassWord allows 3–20 characters of
    /// letters, digits, _, @ and dot. IdentityCode accepts a 15-digit form or an 18-digit form
    /// ending in a digit or X. Month and day are checked only against range patterns, not the
    /// calendar. Address allows 0–100 letters, digits, CJK, underscore or hyphen. OutCardID allows
    /// 0–20 letters or digits.
    /// </summary>
    public class MemCardInputDto
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public MemCardInputDto()
        {
            // Text fields default to empty strings, and the regex validator treats an empty string
            // as valid. This means an unset name passes validation. The birthday defaults to type
            // 1 with year, month and day all 0.
            CardName = "";
            Mobile = "";
            BirthdayType = 1;
            // A zero birthday part means no value was entered.
            BirthdayYear = 0;
            BirthdayMonth = 0;
            BirthdayDay = 0;
            CreateUid = "";
        }
        /// <summary>
        /// 会员修改使用（总部修改需要传）
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 卡号
        /// </summary>
        [Required(ErrorMessage = "会员卡号不可为空")]
        [RegularExpression(@"^[0-9a-zA-Z]{1,20}$", ErrorMessage = "会员卡号必须是字母,数字组成,输入长度1-20位字符")]
        public string CardID { get; set; }
        /// <summary>
        /// 卡名
        /// </summary>
        [RegularExpression(@"^[\u4e00-\u9fff\u2400-\u4dff\uf900-\ufaffa-zA-Z0-9_\·]{1,20}$", ErrorMessage = "会员名称必须是中文、字母、数字、常用符号(·、（、）、-、【、】、|、(、))组成,输入长度1-20位字符")]
        public string CardName { get; set; }
        /// <summary>
        /// 手机号
        /// </summary>
        public string Mobile { get; set; }
        /// <summary>
        /// 等级ID
        /// </summary>
        public string LevelID { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        [RegularExpression(@"^[a-zA-Z0-9_\@\.]{3,20}$", ErrorMessage = "密码必须是字母、数字、_、@、.符号组成，输入长度3-20位字符")]
        public string PassWord { get; set; }
        /// <summary>
        /// 性别
        /// </summary>
        public int Sex { get; set; }
        /// <summary>
        /// 身份证号
        /// </summary>
        [RegularExpression(@"^[1-9]\d{7}((0\d)|(1[0-2]))(([0|1|2]\d)|3[0-1])\d{3}$|^[1-9]\d{5}[1-9]\d{3}((0\d)|(1[0-2]))(([0|1|2]\d)|3[0-1])\d{3}([0-9]|X)$", ErrorMessage = "身份证号格式错误")]
        public string IdentityCode { get; set; }
        /// <summary>
        /// 生日类型
        /// </summary>
        public int BirthdayType { get; set; }
        /// <summary>
        /// 会员生日-年
        /// </summary>
        public int BirthdayYear { get; set; }
        /// <summary>
        /// 会员生日-月  
        /// </summary>
        public int BirthdayMonth { get; set; }
        /// <summary>
        /// 会员生日-日
        /// </summary>
        public int BirthdayDay { get; set; }
        /// <summary>
        /// 推荐会员
        /// </summary>
        public string Referer { get; set; }
        /// <summary>
        /// 专属导购
        /// </summary>
        public string Staff { get; set; }
        /// <summary>
        /// 地址
        /// </summary>
        [RegularExpression(@"^[a-zA-Z0-9_\u4E00-\u9FA5\-]{0,100}$", ErrorMessage = "地址必须是字母、数字、汉字、下划线、-符号组成，输入长度0-100位字符")]
        public string Address { get; set; }
        /// <summary>
        /// 头像
        /// </summary>
        public string Avatar { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 工本费
        /// </summary>
        [RegularExpression(@"^([0-9]([0-9]+)?(\.[0-9]{1,2})?$)|(^(0){1}$)|(^[0-9]\.[0-9]([0-9])?$)/",
            ErrorMessage = "售卡工本费,请输入正确的金额格式")]
        public decimal CardMoney { get; set; }
        /// <summary>
        /// 车牌号
        /// </summary>
        [RegularExpression(@"^[京津沪渝冀豫云辽黑湘皖鲁新苏浙赣鄂桂甘晋蒙陕吉闽贵粤青藏川宁琼使领A-Z]{1}[A-Z]{1}([A-Z0-9]{4}|[A-Z0-9]{5})[A-Z0-9挂学警港澳]{1}$",
            ErrorMessage = "请输入正确车牌号（如：京XXXXXX）")]
        public string PlateNumber { get; set; }
        /// <summary>
        /// 注册来源（0：总部注册，1：门店注册）
        /// </summary>        
        public int RegSource { get; set; }
        /// <summary>
        /// 卡面号
        /// </summary>
        [RegularExpression(@"^[a-zA-Z0-9]{0,20}$", ErrorMessage = "卡面号必须是字母,数字组成,输入长度0-20位字符")]
        public string OutCardID { get; set; }
        /// <summary>
        /// 会员微信号
        /// </summary>
        public string WeChatCode { get; set; }
        /// <summary>
        /// 账户余额
        /// </summary>
        [RegularExpression(@"^([0-9]([0-9]+)?(\.[0-9]{1,2})?$)|(^(0){1}$)|(^[0-9]\.[0-9]([0-9])?$)/", ErrorMessage = "账户余额,请输入正确的金额格式")]
        public decimal Money { get; set; }
        /// <summary>
        /// 账户积分
        /// </summary>
        public decimal Point { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 密码修改时间
        /// </summary>
        public long PassDate { get; set; }
        /// <summary>
        /// 会员状态(1=正常 0=禁用)
        /// </summary>
        public int State { get; set; }
        /// <summary>
        /// 渠道类型   0 小程序    1 微商城    2微会员
        /// </summary>
        public int AppType { get; set; }
        /// <summary>
        /// 渠道ID   所有开放平台的AppID值
        /// </summary>
        public string AppID { get; set; }
        /// <summary>
        /// 微信OpenID
        /// </summary>
        public string OpenID { get; set; }
        /// <summary>
        /// 微信UnionID
        /// </summary>
        public string UnionID { get; set; }
        /// <summary>
        /// 新增人Uid
        /// </summary>
        public string CreateUid { get; set; }
        /// <summary>
        /// 自定义字段
        /// </summary>
        public List<CustomFieldValueInputDto> CustomFields { get; set; }
        /// <summary>
        /// 支付授权码
        /// </summary>
        public string PaymentCode { get; set; }
        /// <summary>
        /// 外部订单号
        /// </summary>
        public string OutTradeNo { get; set; }
        /// <summary>
        /// 0:初始化补偿
        /// 1:当前API版本调用
        /// </summary>
        public int APIVersionNumber { get; set; }
        /// <summary>
        /// PlateNumber is one region character, one letter, 4 or 5 letters or digits, then a final
        /// letter, digit or a listed character. For example, "京A12345" has 7 characters: 1 + 1 + 4
        /// + 1. The money patterns on decimal fields are matched against the value's string form.
        /// SwingCardPoint is a string, while GiveMoney is decimal.
        /// </summary>
        public string AlipayUid { get; set; }
        /// <summary>
        /// 开卡赠送积分
        /// </summary>
        public string SwingCardPoint { get; set; }
        /// <summary>
        /// 开卡赠送余额
        /// </summary>
        [RegularExpression(@"^([0-9]([0-9]+)?(\.[0-9]{1,2})?$)|(^(0){1}$)|(^[0-9]\.[0-9]([0-9])?$)/", ErrorMessage = "账户余额,请输入正确的金额格式")]
        public decimal GiveMoney { get; set; }
    }
}
