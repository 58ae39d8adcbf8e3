/*
 * One row of settings per company. Byte switches control when member passwords are required, which
 * member SMS notices are sent, and which bill types print receipts. Other fields hold stock
 * options, money and point precision, cash and withdraw ratios, email and WeChat settings. Most
 * switches are bytes, but isConsumptionPwd is a string.
 */
namespace Luck.Server.Domain.Entities.BraneTia
{
    public class BraneTia_SysArguments : BraneTiaEntityBase
    {
        /// <summary>
        /// CompID ties this settings row to one company.
        /// </summary>
        public int CompID { get; set; }
        public byte isMemberSJGX { get; set; }
        public byte isRegMemPwd { get; set; }
        public byte isRegMemNullPwd { get; set; }
        public byte isBusinessPwd { get; set; }
        public byte isRechargePwd { get; set; }
        /// <summary>
        /// Unlike the byte password switches around it, isConsumptionPwd is a string, so it is not
        /// limited to an on/off byte value.
        /// </summary>
        public string isConsumptionPwd { get; set; }
        public byte isPointExchangePwd { get; set; }
        public byte isPointChangePwd { get; set; }
        public byte isPointWithdrawPwd { get; set; }
        public byte isBalanceTocashPwd { get; set; }
        public byte isModifyProPriceCons { get; set; } 
        public byte isModifyProTotalPriceCons { get; set; } 
        public byte isModifyProTotalCons { get; set; }
        public byte isFITConsumptionCons { get; set; }
        /// <summary>
        /// MoneyPrecision and PointPrecision are bytes, so each holds 0 to 255.
        /// </summary>
        public byte MoneyPrecision { get; set; }
        public byte PointPrecision { get; set; }
        /// <summary>
        ///默认密码
        /// </summary>
        public string MemberDefaultPassword { get; set; }
        /// <summary>
        /// 现金比例
        /// </summary>
        public decimal CashPercent { get; set; }
        /// <summary>
        /// 积分提现比例
        /// </summary>
        public decimal WithdrawCashPrecent { get; set; }
        /// <summary>
        /// isSystemSMS and isThirdpartySMS are separate flags; nothing in this class stops both
        /// from being set.
        /// </summary>
        public byte isSystemSMS { get; set; }
        public byte isThirdpartySMS { get; set; } 
        /// <summary>
        /// Each isSMSMem flag switches one kind of member notice on or off, independently of the
        /// others.
        /// </summary>
        public byte isSMSMemReg { get; set; } 
        public byte isSMSMemChangecard { get; set; } 
        public byte isSMSMemPostponedt { get; set; } 
        public byte isSMSMemRelegation { get; set; }
        public byte isSMSMemPointsClear { get; set; }
        public byte isSMSMemPwdReset { get; set; }
        public byte isSMSMemLossLock { get; set; }
        public byte isSMSMemRecharge { get; set; }
        public byte isSMSMemChangePoints { get; set; }
        public byte isSMSMemRenewalTimes { get; set; }
        public byte isSMSMemRapidConsumption { get; set; }
        public byte isSMSMemConsumerProducts { get; set; }
        public byte isSMSMemGiftExchange { get; set; }
        public byte isSMSMemCountMerge { get; set; }
        public byte isSMSMemRef { get; set; }
        public byte isSMSMemConsumeRef { get; set; }
        /// <summary>
        /// Each isPrint flag switches receipt printing for one bill type. These are apart from the
        /// isPrint field on BraneTia_Shop.
        /// </summary>
        public byte isPrintRechargeMoney { get; set; }
        public byte isPrintRechargeCount { get; set; }
        public byte isPrintQuickConsume { get; set; }
        public byte isPrintGoodsConsume { get; set; }
        public byte isPrintReturnGoods { get; set; }
        public byte isPrintGiftExchange { get; set; }
        public byte isPrintCountMerge { get; set; }
        /// <summary>
        /// The jxc fields hold stock settings. jxcInventoryAlarm is a decimal, like
        /// JxcInventoryAlarm on BraneTia_Shop.
        /// </summary>
        public byte jxcSalesApproach { get; set; }
        public byte jxcInformationSharing { get; set; }
        public decimal jxcInventoryAlarm { get; set; }
        public string EmailZH { get; set; }
        public string EmailPWD { get; set; }
        public string EmailType { get; set; }
        public byte IsShowCustomField { get; set; }
        public byte IsPhone { get; set; }
        public decimal AddGift { get; set; }    
        /// <summary>
        /// 微信公众号对接
        /// </summary>
        public byte IsEnableWeChart { get; set; }
        /// <summary>
        /// 微信接口token
        /// </summary>
        public string WeChatToken { get; set; }
        /// <summary>
        /// 微信接口Url
        /// </summary>
        public string WeChatInterfaceUrl { get; set; }
        /// <summary>
        /// 计算消费明细
        /// </summary>
        public byte IsCountConsumeDetail { get; set; }
        /// <summary>
        /// 手动转发短信
        /// </summary>
        public byte IsManual { get; set; }
        /// <summary>
        /// 统计短信费用
        /// </summary>
        public byte IsSMSCountConsume { get; set; }
        /// <summary>
        /// 商品折扣比例
        /// </summary>
        public decimal CashIntegral { get; set; }
        /// <summary>
        /// 删库密码
        /// </summary>
        public string KillPwd{ get; set; }
        /// <summary>
        /// 允许管理员重改换卡规则 
        /// </summary>

        public byte IsEnableECRules{ get; set; }

        /// <summary>
        /// 会员卡二维码内容类型
        //0:CardID //1:mobile
        /// </summary>
        public byte EWSCodeType { get; set; }

        /// <summary>
        /// EWSCodeFormat is a byte stored beside EWSCodeType, which picks card ID (0) or mobile (1)
        /// for the member code.
        /// </summary>
        public byte EWSCodeFormat { get; set; }

        /// <summary>
        /// 微信公众号版本
        //1：订阅号；2：服务号
        /// </summary>
        public byte WeChatVersion { get; set; }

        /// <summary>
        /// 收银单据默认生成代记账
        /// </summary>
        public byte IsQuickPayBookkeeping { get; set; }

        /// <summary>
        /// 储值卡消费满额（大于xx进账）
        /// </summary>
        public decimal MoneyUseLimit { get; set; }

        /// <summary>
        /// 支付时获取会员信息
        /// </summary>
        public byte IsWechatGetCardPay { get; set; }

        /// <summary>
        /// 是否修改提成信息
        /// </summary>
        public byte IsUpdateCommissions { get; set; }
    }
}
