namespace Luck.Server.Domain.Entities.BraneTia
{
    #region using


    #endregion

    /// <summary>
    /// 会员表
    /// </summary>
    public class BraneTia_MemCard : BraneTiaEntityBase
    {
        #region 公共属性
        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardID { get; set; }

        /// <summary>
        /// 会员姓名
        /// </summary>
        public string CardName { get; set; }

        /// <summary>
        /// 联系电话
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// 会员卡等级
        /// </summary>
        public string Level { get; set; }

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
        public string Sex { get; set; }

        /// <summary>
        /// 身份证号
        /// </summary>
        public string IdentityCode { get; set; }

        /// <summary>
        /// 座机号
        /// </summary>
        public string Phone { get; set; }

        /// <summary>
        /// 生日类型(0:公历，1:农历)
        /// </summary>
        public byte BirthdayType { get; set; }

        /// <summary>
        /// 生日年
        /// </summary>
        public int BirthdayYear { get; set; }

        /// <summary>
        /// 生日月
        /// </summary>
        public int BirthdayMonth { get; set; }

        /// <summary>
        /// 生日天
        /// </summary>
        public int BirthdayDay { get; set; }

        /// <summary>
        /// 电子邮箱
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// 是否挂失,0:正常;1:挂失
        /// </summary>
        public int State { get; set; }

        /// <summary>
        /// 到期时间
        /// </summary>
        public long PassDate { get; set; }

        /// <summary>
        /// 推荐人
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
        /// 下线
        /// </summary>
        public string ExtTree { get; set; }

        /// <summary>
        /// 导购ID
        /// </summary>
        public string Staff { get; set; }

        /// <summary>
        /// 导购姓名
        /// </summary>
        public string StaffName { get; set; }

        /// <summary>
        /// 储值余额
        /// </summary>
        public decimal Money { get; set; }

        /// <summary>
        /// 总消费金额
        /// </summary>
        public decimal TotalBuy { get; set; }

        /// <summary>
        /// 积分余额
        /// </summary>
        public decimal Point { get; set; }

        /// <summary>
        /// 会员年费金额
        /// </summary>
        public decimal CardMoney { get; set; }

        /// <summary>
        /// 总收银金额
        /// </summary>
        public decimal TotalPay { get; set; }

        /// <summary>
        /// 累计积分
        /// </summary>
        public decimal TotalPoint { get; set; }

        /// <summary>
        /// 赠送次数
        /// </summary>
        public decimal TotalCount { get; set; }

        /// <summary>
        /// 所在省份
        /// </summary>
        public string Province { get; set; }

        /// <summary>
        /// 所在城市
        /// </summary>
        public string City { get; set; }

        /// <summary>
        /// 所在区域
        /// </summary>
        public string Area { get; set; }

        /// <summary>
        /// 客户街道地址
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// 会员头像
        /// </summary>
        public string Avatar { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 最后消费类型
        /// </summary>
        public string LastBuy { get; set; }
        #endregion

        #region 关联字段
        /// <summary>
        /// 补录时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 是否删除(0.正常;1.已删除)
        /// </summary>
        public byte IsDelete { get; set; }

        /// <summary>
        /// 公司ID
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 主账户编号
        /// </summary>
        public string MasterID { get; set; }

        /// <summary>
        /// 微信ID
        /// </summary>
        public string MicroLetterID { get; set; }

        /// <summary>
        /// 车牌号
        /// </summary>
        public string PlateNumber { get; set; }

        /// <summary>
        /// 注册来源
        /// </summary>
        public string RegSource { get; set; }

        /// <summary>
        /// 外部会员卡号
        /// </summary>
        public string OutCardID { get; set; }

        /// <summary>
        /// 小程序OpenId
        /// </summary>
        public string AppletMicroLetterID { get; set; }

        /// <summary>
        /// 微信号
        /// </summary>
        public string WeChatCode { get; set; }
        #endregion
    }
    /// <summary>
    /// 微信
    /// </summary>
    public class MemberWxItemKey
    {
        /// <summary>
        /// A name/value pair. Value is a string whatever kind of data it holds.
        /// </summary>
        public string Name { get; set; }
        public string Value { get; set; }
        /// <summary>
        /// IsCustomfield is an int flag, not a bool. Only the values the callers agree on have a
        /// meaning.
        /// </summary>
        public int IsCustomfield { get; set; }
    }
}
