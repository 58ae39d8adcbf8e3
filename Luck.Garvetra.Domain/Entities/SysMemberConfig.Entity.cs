namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 会员相关的设置
    /// </summary>
    public class SysMemberConfig: Luck.Common.Core.EntityBase<string>
    {
        /// <summary>
        /// 商户ID
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// Switch for requiring a member security password.
        /// </summary>
        public int IsEnableSecurityPwd { get; set; }
        /// <summary>
        /// 会员默认登陆密码
        /// </summary>
        public string MemberDefaultPwd { get; set; }
        /// <summary>
        ///  注册时验证手机号 :0不验证，1系统短信下发验证码 2支持使用验证码
        /// </summary>
        public int IsVerifyMobileForRegister { get; set; }//客户端注册验证，系统短信通知

        /// <summary>
        ///是否允许使用重复的手机号码
        /// </summary>
        public int IsAllowPhoneRepeat { get; set; }

        /// <summary>
        ///  会员关闭在同一企业内同型门店间继续操作（仅限 同型门店 操作）
        /// </summary>
        public int CloseBetweenShop { get; set; }

        /// <summary>
        /// 设置会员信息门店间共享
        /// </summary>
        public int MemberIsSharedBetweenShop { get; set; }
        /// <summary>
        /// 设置会员信息门店间是否允许修改
        /// </summary>
        public int MemberIsModifyBetweenShop { get; set; }

        /// <summary>
        /// 设置会员钱包是否可提现   0不启用1启用
        /// </summary>
        public int IsEnableMoneyWithdrawCash { get; set; }

        /// <summary>
        /// 钱包提现手续费百分比
        /// </summary>
        public decimal MoneyWithdrawCashPrecent { get; set; }

        /// <summary>
        /// 每天最大使用金额
        /// </summary>
        public decimal DailyMoneyUseLimit { get; set; }
        /// <summary>
        /// 客户端允许自主修改资料
        /// </summary>
        public int RegisterIsAllowModifyAccount { get; set; }

        /// <summary>
        /// 会员生日提醒时间
        /// </summary>
        public int RemindTimePoint { get; set; }

        /// <summary>
        /// 客户端注册方式
        /// </summary>
        public int RegisterType { get; set; }

        /// <summary>
        /// 启用未登记注册用户保留
        /// </summary>
        public int IsReservedMember { get; set; }

        /// <summary>
        /// 允许通过自主充值成为会员
        /// </summary>
        public int IsAllowOnlineMemberShip { get; set; }
        /// <summary>
        /// 启用非自购不计算会员升级
        /// </summary>
        public int SelfMemLevelUpRule { get; set; }
        /// <summary>
        /// 隐藏会员总积分
        /// </summary>
        public int IsHideTotalPoint { get; set; }
        /// <summary>
        /// 隐藏会员消费总额
        /// </summary>
        public int IsHideTotalBuy { get; set; }
    }
}
