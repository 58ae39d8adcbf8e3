using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 系统参数对象
    /// </summary>
    public class SysArgumentsDto
    {
        /// <summary>
        /// The only default set here is MemberRegDefaultPayment = "0"; SankeDefaultPayment and
        /// MemberDefaultPayment stay null and every number stays 0 unless the caller sets them.
        /// </summary>
        public SysArgumentsDto()
        {
            // Stored as the string "0", not the number, because the payment fields here are
            // strings.
            MemberRegDefaultPayment = "0";
        }

        /// <summary>
        /// 金额精度
        /// </summary>
        public int MoneyPrecision { get; set; }
        /// <summary>
        /// 积分精度
        /// </summary>
        public int PointPrecision { get; set; }
        /// <summary>
        /// 允许自由设定实物商品价格
        /// </summary>
        public int IsAllowModifyGoodsPrice { get; set; }
        /// <summary>
        /// 允许修改单据总金额
        /// </summary>
        public int IsAllowModifyOrderTotal { get; set; }
        /// <summary>
        /// 零头处理方式
        /// </summary>
        public int ZeroErasingUnit { get; set; }
        /// <summary>
        /// 强制输入会员卡卡号
        /// </summary>
        public int IsForbidInputCardID { get; set; }
        /// <summary>
        /// 积分与现金兑换比例
        /// </summary>
        public decimal PointOffsetCashPrecent { get; set; }
        /// <summary>
        /// 连锁店间共享实物商品
        /// </summary>
        public int GoodsIsSharedBetweenShop { get; set; }
        /// <summary>
        /// 撤单密码
        /// </summary>
        public string RevokePwd { get; set; }
        /// <summary>
        /// 是否开启撤单密码(0否,1是)
        /// </summary>
        public byte IsEnableRevokePwd { get; set; }
        /// <summary>
        /// 是否启用员工电子券核销规则 1-是 0-默认否
        /// </summary>
        public int IsEnableECRules { get; set; }
        /// <summary>
        /// EWS核销二维码展示类型 0-默认展示微信二维码 1-展示我电子券二维码
        /// </summary>
        public int EWSCodeType { get; set; }
        /// <summary>
        /// EWS二维码转换为跳转URL的格式类型 0-默认编码分割 1-ASCII值 2-编码前面添加特定字符
        /// </summary>
        public int EWSCodeFormat { get; set; }
        /// <summary>
        /// 允许修改项目提成比例
        /// </summary>
        public int IsAllowModifyCommission { get; set; }
        /// <summary>
        /// 多人服务提成分配方式 1.按参与人数设置提成比例 2.固定提成比例
        /// </summary>
        public int ManyStaffCommissionWay { get; set; }
        /// <summary>
        /// 是否使用系统短信 0-自建短信平台 1-系统平台
        /// </summary>
        public int IsSystemSMS { get; set; }
        /// <summary>
        /// 短信余额不足时用会员卡账户代扣
        /// </summary>
        public int IsSMSMemCountMerge { get; set; }
        /// <summary>
        /// 开启归档 10-否 20-是
        /// </summary>
        public int IsEnableOrderArchive { get; set; }
        /// <summary>
        /// 归档设置需要天数
        /// </summary>
        public int OrderArchiveDays { get; set; }
        /// <summary>
        /// 允许使用多张满减优惠券
        /// </summary>
        public int IsAllowUseManyConpon { get; set; }
        /// <summary>
        /// 允许使用多张抵扣优惠券
        /// </summary>
        public int IsAllowUseManyOilConpon { get; set; }
        /// <summary>
        /// 生日活动优惠券类型 1:全场  2：指定商品
        /// </summary>
        public int BirthdayActivityRule { get; set; }
        /// <summary>
        /// 开启赠送团队额度
        /// </summary>
        public int IsAllowGiveWayMoney { get; set; }

        /// <summary>
        ///  是否开启赠送团队额度账户(0否,1是)
        /// </summary>
        public int IsOpenGiveAccount { get; set; }
        /// <summary>
        ///  赠送团队额度账户设置(0不限店铺,1默认第一开单)
        /// </summary>
        public int FirstUseAccount { get; set; }
        /// <summary>
        ///  消费送团队额度账户消费比例
        /// </summary>
        public decimal GiveAccountUseRatio { get; set; }
        /// <summary>
        /// 消费送团队额度账户临界点金额
        /// </summary>
        public decimal GiveAccountUseMoney { get; set; }

        /// <summary>
        /// 是否禁用散客消费 10-否 20-是
        /// </summary>
        public int DisableSankeConsume { get; set; }

        /// <summary>
        /// 服务提成是否共享(0独占,1共享)
        /// </summary>
        public int IsCountShare { get; set; }
        /// <summary>
        /// 赠送项目是否计算项目提点(0独占,1共享)
        /// </summary>
        public int IsCountGiftShare { get; set; }
        /// <summary>
        /// 服务核销是否开启收营员管理 1-是 0-否
        /// </summary>
        public int IsAdminWork { get; set; }

        /// <summary>
        /// 是否允许库存出现负数
        /// </summary>
        public int IsAallowNegativeInventory { get; set; }

        /// <summary>
        /// 克石油次数计算方式 1-按单据计算 2-按数量计算
        /// </summary>
        public int OilsNumComputeWay { get; set; }
        /// <summary>
        /// 店内消费是否手动输入流水号
        /// </summary>
        public int IsConsumeInputWaterBillCode { get; set; }
        /// <summary>
        /// 充值强制选择员工
        /// </summary>
        public int IsTopUpMandatoryStaff { get; set; }
        /// <summary>
        /// 持卡扣费强制选择员工
        /// </summary>
        public int IsSellingCardMandatoryStaff { get; set; }
        /// <summary>
        /// 次卡充值强制选择员工
        /// </summary>
        public int IsRechargeCountMandatoryStaff { get; set; }
        /// <summary>
        /// 消费强制选择员工
        /// </summary>
        public int IsConsumeMandatoryStaff { get; set; }
        /// <summary>
        /// 是否开启了安全(0关闭,1开启)
        /// </summary>
        public int IsEnableSecurityPwd { get; set; }
        /// <summary>
        /// 会员默认密码
        /// </summary>
        public string MemberDefaultPwd { set; get; }
        /// <summary>
        /// 是否会员注册需手机验证码(0不需要,1需要)
        /// </summary>
        public int IsVerifyMobileForRegister { set; get; }
        /// <summary>
        /// 会员开卡验证手机号是否重复（0关闭 1开启）
        /// </summary>
        public int IsAllowPhoneRepeat { get; set; }
        /// <summary>
        /// 连锁店支付关联（0关闭 1开启）
        /// </summary>
        public int CloseBetweenShop { get; set; }
        /// <summary>
        /// 会员是否共享（0不共享 1共享）
        /// </summary>
        public int MemberIsSharedBetweenShop { get; set; }
        /// <summary>
        /// 直营店铺会员是否共享修改支付（0不修改 1修改）
        /// </summary>
        public int MemberIsModifyBetweenShop { get; set; }
        /// <summary>
        /// 允许会员提现到现金(0否,1是)
        /// </summary>
        public int IsEnableMoneyWithdrawCash { get; set; }
        /// <summary>
        /// 可提现金额比例(0~100)
        /// </summary>
        public decimal MoneyWithdrawCashPrecent { get; set; }
        /// <summary>
        /// 每日消费限额(0不限制)
        /// </summary>
        public decimal DailyMoneyUseLimit { get; set; }

        /// <summary>
        /// 会员注册是否允许修改会员账户(1禁止修改 2默认修改)
        /// </summary>
        public int RegisterIsAllowModifyAccount { set; get; }

        /// <summary>
        /// 积分失效提醒时间点
        /// </summary>
        public int RemindTimePoint { set; get; }

        /// <summary>
        /// 技师排班模式(默认来自客数)
        /// </summary>
        public int RegisterType { get; set; }
        /// <summary>
        /// 预设会员功能
        /// </summary>
        public int IsReservedMember { get; set; }
        /// <summary>
        /// 是否允许线上发展会员，1是，0否
        /// </summary>
        public int IsAllowOnlineMemberShip { get; set; }
        /// <summary>
        /// 会员升级规则
        ///  1-按照等级配置升级 2-按照会员来源升级
        /// </summary>
        public int SelfMemLevelUpRule { get; set; }
        /// <summary>
        /// 隐藏会员总积分
        /// </summary>
        public int IsHideTotalPoint { get; set; }
        /// <summary>
        /// 隐藏会员总消费
        /// </summary>
        public int IsHideTotalBuy { get; set; }
        /// <summary>
        /// 自助台支付金额配置
        /// </summary>
        public List<PaymentConfigDto> PaymentConfig { get; set; }
        /// <summary>
        /// 油站自助台支付金额配置
        /// </summary>
        public List<PaymentConfigDto> OilPaymentConfig { get; set; }
        /// <summary>
        /// 散客消费默认支付方式
        /// </summary>
        public string SankeDefaultPayment { get; set; }
        /// <summary>
        /// 会员充值默认支付方式
        /// </summary>
        public string MemberDefaultPayment { get; set; }
        /// <summary>
        /// 会员注册默认支付方式
        /// </summary>
        public string MemberRegDefaultPayment { get; set; }
        /// <summary>
        /// 开单课程价格的时间限制需倒回查询 例如 2026-03-01 08:00:00
        /// </summary>
        public string BeginTime { get; set; }
        /// <summary>
        /// 开单课程价格的时间限制需倒回查询 例如 2026-03-30 08:00:00
        /// </summary>
        public string EndTime { get; set; }

        /// <summary>
        /// 计次卡消费是否允许使用核销券 1 允许
        /// </summary>
        public int IsAllowWriteOff { get; set; }
    }
    /// <summary>
    /// One payment choice for the self-service screen; code is the key, and name and icon are what
    /// gets shown. It is used by both PaymentConfig and OilPaymentConfig.
    /// </summary>
    public class PaymentConfigDto
    {
        /// <summary>
        /// 编码
        /// </summary>
        public string code { get; set; }
        /// <summary>
        /// 支付名称
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 图标
        /// </summary>
        public string icon { get; set; }
    }
}
