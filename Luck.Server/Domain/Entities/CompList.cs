namespace Luck.Server.Domain.Entities
{
    /// <summary>
    /// 商家列表
    /// </summary>
    public class CompList
    {
        /// <summary>
        /// 编号(自增长主键)
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 商家编号(不能更改，可导入已有的商家编号)(唯一键)
        /// </summary>
        public string CompCode { get; set; }

        /// <summary>
        /// 商家名
        /// </summary>
        public string CompName { get; set; }

        /// <summary>
        /// 商家所在省
        /// </summary>
        public string CompProvince { get; set; }

        /// <summary>
        /// 商家所在市
        /// </summary>
        public string CompCity { get; set; }

        /// <summary>
        /// 商家所在区
        /// </summary>
        public string CompArea { get; set; }

        /// <summary>
        /// 商家地址
        /// </summary>
        public string CompAddress { get; set; }

        /// <summary>
        /// 商家联系电话
        /// </summary>
        public string CompTel { get; set; }

        /// <summary>
        /// 联系人姓名
        /// </summary>
        public string LinkName { get; set; }

        /// <summary>
        /// 联系人手机
        /// </summary>
        public string LinkMobile { get; set; }

        /// <summary>
        /// 联系人邮箱
        /// </summary>
        public string LinkEmail { get; set; }

        /// <summary>
        /// 格店可用最大用户数
        /// </summary>
        public int UserNum { get; set; }

        /// <summary>
        /// 短信功能状态(1:开启2:停用3:欠费停用)
        /// </summary>
        public byte SmsState { get; set; }

        /// <summary>
        /// 短信功能事件通知内8容
        /// </summary>
        public string SmsEvent { get; set; }

        /// <summary>
        /// 短信功能运营内容通知
        /// </summary>
        public string SmsAd { get; set; }

        /// <summary>
        /// 彩信功能状态
        /// </summary>
        public string SmsMMS { get; set; }

        /// <summary>
        /// 邮箱功能状态(1:开启2:停用)
        /// </summary>
        public byte EmailState { get; set; }

        /// <summary>
        /// 邮箱功能简写（用于生成方案名）
        /// </summary>
        public string EmailCode { get; set; }

        /// <summary>
        /// 备注(用于企业内部)
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 开通日期
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 到期时间
        /// </summary>
        public long EndTime { get; set; }

        /// <summary>
        /// 客服ID
        /// </summary>
        public int KefuID { get; set; }

        /// <summary>
        /// 客服姓名
        /// </summary>
        public string KefuName { get; set; }

        /// <summary>
        /// 代理商账号
        /// </summary>
        public string AgentAccount { get; set; }

        /// <summary>
        /// 服务器ID
        /// </summary>
        public int DBServerID { get; set; }

        /// <summary>
        /// 总店ID
        /// </summary>
        public int MasterShopID { get; set; }

        /// <summary>
        /// 状态(0:正式，1:测试，2:过期，3:注销，4:抵债转给他人,5，退公司收回，6:支付成功未处理正式)
        /// </summary>
        public int State { get; set; }

        /// <summary>
        /// 开通来源(0:系统开通,1:微信,2:WEB)
        /// </summary>
        public int From { get; set; }

        /// <summary>
        /// 微信编码
        /// </summary>
        public string WeChatCode { get; set; }

        /// <summary>
        /// 客户端id
        /// </summary>
        public int ClientID { get; set; }

        /// <summary>
        /// 自定义皮肤 0：系统，1：自定义皮肤
        /// </summary>
        public byte CustomSkin { get; set; }

        /// <summary>
        /// 版本类型(0、正式版本；1、开发版本)
        /// </summary>
        public int VersionType { get; set; }

        /// <summary>
        /// 接口密钥
        /// </summary>
        public string InterfaceKey { get; set; }

        /// <summary>
        /// 商家所属行业(0:食品酒水，1:服装鞋帽，,2:生活服务，3:纺织皮革，,4:美容美发，,5:健康养生，,6:其他)
        /// </summary>
        public int ComIndustry { get; set; }

        /// <summary>
        /// 加密锁序列号
        /// </summary>
        public string UseDog { get; set; }

        /// <summary>
        /// 1：22：3：3
        /// </summary>
        public int SystemType { get; set; }

        /// <summary>
        /// 是否开启收银台快捷支付 0：不启用（默认值），1：启用
        /// </summary>
        public int CashNum { get; set; }

        /// <summary>
        /// 收银台快捷支付是否可用
        /// </summary>
        public byte IsEnableQuickPayment { get; set; }

        /// <summary>
        /// 拉卡拉商户号
        /// </summary>
        public string MerchantCode { get; set; }

        /// <summary>
        /// 拉卡拉商户签名密钥
        /// </summary>
        public string SignKey { get; set; }

        /// <summary>
        /// 收银台拉卡拉统一下单是否可用
        /// </summary>
        public int IsEnablelakalaPayment { get; set; }
        /// <summary>
        /// POS机型号名称(双屏,单屏)
        /// </summary>
        public string PosDeviceType { get; set; }
        /// <summary>
        /// 登录时间
        /// </summary>
        public string LastLoginTime { get; set; }
        /// <summary>
        /// 状态(0:正常，1：到期冻结，2：欠款冻结，3：手动冻结，4：手动解冻，解冻24小时内不能再次冻结)
        /// </summary>
        public byte CompStatus { get; set; }
        /// <summary>
        /// 商家收银端授权码(GUID)
        /// </summary>
        public string WeChatToken { get; set; }
        /// <summary>
        /// These fields below copy public account binding data, which also lives in CompWxAuth.
        /// </summary>
        public int SPNumber { get; set; }
        /// <summary>
        /// 一代物联设备类型(0:无物联1：M1收银系统)
        /// </summary>
        public int M1Type { get; set; }
        public string AppID { get; set; }
        public string OriginalAppID { get; set; }
        public string QRCode { get; set; }
        public string PublicNumberName { get; set; }
        public string ServiceType { get; set; }

        public string VerifyType { get; set; }
        public byte ValueService { get; set; }
        public int RegSource { get; set; }
        /// <summary>
        /// 代理商租户标签(0:默认，1:租户，2:...)
        /// </summary>
        public string AgentTag { get; set; }
        /// <summary>
        /// 门店数量
        /// </summary>
        public int ShopNum { get; set; }
        /// <summary>
        /// 开通系统
        /// </summary>
        public int CompSysType { get; set; }

    }
}
