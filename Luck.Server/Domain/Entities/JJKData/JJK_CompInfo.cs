namespace Luck.Server.Domain.Entities.JJKData
{
    /// <summary>
    /// 商家档案  
    /// CompInfo 实体类
    /// </summary>	
    
    public class JJK_CompInfo   
    {   
        /// <summary>
        /// Sets defaults for a freshly constructed merchant record; any property not assigned here
        /// starts at the CLR default, which is null for the strings and 0 for the numbers.
        /// </summary>
        public JJK_CompInfo()
        { 
            // Id 0 marks a record that has not been stored yet; the stored key comes from
            // elsewhere.
            Id=0;
            // WebModel 0 is the first value in its documented range (0 or 1).
            WebModel=0;
            // New accounts start with one shop, so ShopCount is never 0 on a fresh object.
            ShopCount=1;   
            // Set to an empty string rather than null, so string operations on it do not throw
            // before the field is filled.
            referencePhone=string.Empty;
            // Empty rather than null for the same reason as referencePhone.
            OriginalAppID=string.Empty;
            // agent_Id 0 is the default when no agent is assigned at construction.
            agent_Id=0;                
            // A fresh account allows three operators until the value is changed.
            OperatorNum=3;  
            // 0 is the default; it stays 0 unless changed elsewhere.
            IsDemoAccount=0;
            // Empty, not null, until an OpenId is bound.
            OpenId=string.Empty;      
            // Default SpaceNumber for a new account; UsedSpace is compared against this value, so
            // changing it changes how much space new accounts get.
            SpaceNumber=51200;   
            // Both forms of empty string are used in this constructor; they are the same value.
            KefuID="";
            // Empty rather than null, like KefuID.
            KefuName=string.Empty;
            // AccountID and AccountName start empty together, so a new account has no linked
            // commission account.
            AccountID="";
            // Matches AccountID being empty.
            AccountName=string.Empty;  
            // The total member count starts at zero for a new account.
            memCardNum=0;
            // Stored as a string; empty means the merchant has never logged in.
            LoginTime=string.Empty;             
            // SMS balance is a decimal and starts at zero.
            SmsBalance=0;   
            // Lifetime recharge total starts at zero. PayCountMoney is not set here, but as a
            // decimal it already defaults to 0.
            PayMoney=0;               
            // Lifetime total balance starts at zero.
            TotalMoney=0;          
            // The monthly counters start at zero like their lifetime counterparts.
            memCardNumMonth=0;
            // Monthly recharge starts at zero. PayCountMoneyMonth is not set here, but it defaults
            // to 0.
            PayMoneyMonth=0;      
            // Monthly total balance starts at zero.
            TotalMoneyMonth=0;             
            // Empty, consistent with agent_Id being 0.
            agent_name=string.Empty;
            // Empty until an agent logo is set.
            dlogo_url=string.Empty;
            // Expiry dates are stored as strings; empty means none is set. WeChatExpiryDate and
            // ExpiryDate are not set here and stay null.
            WeSmallExpiryDate=string.Empty;    
            // IsSuspend 0 is the default for a new account.
            IsSuspend=0;
            // agentTypeId defaults to -1, which sits outside the non-negative ids, so "not set"
            // can be told apart from 0.
            agentTypeId=-1;  
            // Industry defaults to a fixed non-empty label, so it is never blank on a new record.
            Industry="其他";
            // Empty until a merchant code for this channel is assigned.
            MIShang_MerchantCode=string.Empty;
        }
                         
       
        /// <summary>
		/// 店铺ID
		/// </summary>
        public int Id { get; set; } 
                		
               
        /// <summary>
		/// 商家编码
		/// </summary>
        public string CompCode { get; set; } 
                		
               
        /// <summary>
		/// 商家名称
		/// </summary>
        public string CompName { get; set; } 
                		
               
        /// <summary>
		/// 省份
		/// </summary>
        public string CompProvince { get; set; } 
                		
               
        /// <summary>
		/// 城市
		/// </summary>
        public string CompCity { get; set; } 
                		
               
        /// <summary>
		/// 地区
		/// </summary>
        public string CompArea { get; set; } 
                		
               
        /// <summary>
		/// 地址
		/// </summary>
        public string CompAddress { get; set; } 
                		
               
        /// <summary>
		/// 电话
		/// </summary>
        public string CompTel { get; set; } 
                		
               
        /// <summary>
		/// 联系人
		/// </summary>
        public string LinkName { get; set; } 
                		
               
        /// <summary>
		/// 手机
		/// </summary>
        public string LinkMobile { get; set; } 
                		
               
        /// <summary>
		/// 邮件
		/// </summary>
        public string LinkEmail { get; set; } 
                		
               
        /// <summary>
		/// 短信账户
		/// </summary>
        public string SmsNumber { get; set; } 
                		
               
        /// <summary>
		/// 签名
		/// </summary>
        public string EventSign { get; set; } 
                		
               
        /// <summary>
		/// 短信密码
		/// </summary>
        public string SmsPassword { get; set; } 
                		
               
        /// <summary>
		/// 短信开通方式
		/// </summary>
        public int SmsStatus { get; set; } 
                		
               
        /// <summary>
		/// 移动活动图
		/// </summary>
        public string Gallery_Event_10086 { get; set; } 
                		
               
        /// <summary>
		/// 联通活动图
		/// </summary>
        public string Gallery_Event_10010 { get; set; } 
                		
               
        /// <summary>
		/// 电信活动图
		/// </summary>
        public string Gallery_Event_10000 { get; set; } 
                		
               
        /// <summary>
		/// 移动广告图
		/// </summary>
        public string Gallery_AD_10086 { get; set; } 
                		
               
        /// <summary>
		/// 联通广告图
		/// </summary>
        public string Gallery_AD_10010 { get; set; } 
                		
               
        /// <summary>
		/// 电信广告图
		/// </summary>
        public string Gallery_AD_10000 { get; set; } 
                		
               
        /// <summary>
		/// 余额
		/// </summary>
        public decimal Balance { get; set; } 
                		
               
        /// <summary>
		/// 商家备注
		/// </summary>
        public string Remark { get; set; } 
                		
               
        /// <summary>
		/// 开通时间
		/// </summary>
        public string CreateTime { get; set; } 
                		
               
        /// <summary>
		/// 客服ID
		/// </summary>
        public string KefuID { get; set; } 
                		
               
        /// <summary>
		/// 客服
		/// </summary>
        public string KefuName { get; set; } 
                		
               
        /// <summary>
		/// 提成帐号ID
		/// </summary>
        public string AccountID { get; set; } 
                		
               
        /// <summary>
		/// 提成帐号
		/// </summary>
        public string AccountName { get; set; } 
                		
               
        /// <summary>
		/// 代理商ID
		/// </summary>
        public int agent_Id { get; set; } 
                		
               
        /// <summary>
		/// 微信代码
		/// </summary>
        public string WeChatCode { get; set; } 
                		
               
        /// <summary>
		/// 接口密钥
		/// </summary>
        public string InterfaceKey { get; set; } 
                		
               
        /// <summary>
		/// 赠送条数
		/// </summary>
        public int GiveNumber { get; set; } 
                		
               
        /// <summary>
		/// 商家等级-空间量
		/// </summary>
        public int SpaceNumber { get; set; } 
                		
               
        /// <summary>
		/// 已用空间
		/// </summary>
        public int UsedSpace { get; set; } 
                		
               
        /// <summary>
		/// 版本号
		/// </summary>
        public string EditionNo { get; set; } 
                		
               
        /// <summary>
		/// 有效期
		/// </summary>
        public string ExpiryDate { get; set; } 
                		
               
        /// <summary>
		/// 商户类型
		/// </summary>
        public int MerchantType { get; set; } 
                		
               
        /// <summary>
		/// 商户编号
		/// </summary>
        public string MerchantCode { get; set; } 
                		
               
        /// <summary>
        /// AppID, AppSecret, EncodingAesKey and OriginalAppID are stored together on the merchant.
        /// Only OriginalAppID gets a non-null default.
        /// </summary>
        public string AppID { get; set; } 
                		
               
        /// <summary>
        /// Stored as plain text on the entity, so it is included whenever the whole record is
        /// serialised or logged.
        /// </summary>
        public string AppSecret { get; set; } 
                		
               
        /// <summary>
        /// This key is kept alongside AppSecret, and the same exposure applies.
        /// </summary>
        public string EncodingAesKey { get; set; } 
                		
               
        /// <summary>
        /// Defaulted to empty in the constructor, unlike AppID.
        /// </summary>
        public string OriginalAppID { get; set; } 
                		
               
        /// <summary>
		/// 0未开启 1 已开启
		/// </summary>
        public byte IsEnableQuickPayment { get; set; } 
                		
               
        /// <summary>
        /// Byte flag that follows the same 0/1 pattern as IsEnableQuickPayment.
        /// </summary>
        public byte IsEnablelakalaPayment { get; set; } 
                		
               
        /// <summary>
        /// Byte flag, 0 by default from the constructor.
        /// </summary>
        public byte IsDemoAccount { get; set; } 
                		
               
        /// <summary>
		/// 1拉卡拉 2方位 3畅捷
		/// </summary>
        public int PosDeviceType { get; set; } 
                		
               
        /// <summary>
		/// 商家微信二维码
		/// </summary>
        public string WechartCardImage { get; set; } 
                		
               
        /// <summary>
		/// 代理微信号码
		/// </summary>
        public string referencePhone { get; set; } 
                		
               
        /// <summary>
        /// Paired with referencePhone, but this one has no default and can be null.
        /// </summary>
        public string referenceCode { get; set; } 
                		
               
        /// <summary>
		/// 登录密码
		/// </summary>
        public string Password { get; set; } 
                		
               
        /// <summary>
		/// 门店数
		/// </summary>
        public int ShopCount { get; set; } 
                		
               
        /// <summary>
		/// 短信余额
		/// </summary>
        public decimal SmsBalance { get; set; } 
                		
               
        /// <summary>
		/// 操作员数量
		/// </summary>
        public int OperatorNum { get; set; } 
                		
               
        /// <summary>
		/// 会员数量-总数
		/// </summary>
        public int memCardNum { get; set; } 
                		
               
        /// <summary>
		/// 最后登录时间
		/// </summary>
        public string LoginTime { get; set; } 
                		
               
        /// <summary>
		/// 充值-总数
		/// </summary>
        public decimal PayMoney { get; set; } 
                		
               
        /// <summary>
		/// 消费-总数
		/// </summary>
        public decimal PayCountMoney { get; set; } 
                		
               
        /// <summary>
		/// 总余额-总数
		/// </summary>
        public decimal TotalMoney { get; set; } 
                		
               
        /// <summary>
		/// 充值-月
		/// </summary>
        public decimal PayMoneyMonth { get; set; } 
                		
               
        /// <summary>
		/// 消费-月
		/// </summary>
        public decimal PayCountMoneyMonth { get; set; } 
                		
               
        /// <summary>
		/// 总余额-月
		/// </summary>
        public decimal TotalMoneyMonth { get; set; } 
                		
               
        /// <summary>
		/// 新增会员数量-月
		/// </summary>
        public int memCardNumMonth { get; set; } 
                		
               
        /// <summary>
		/// 代理商
		/// </summary>
        public string agent_name { get; set; } 
                		
               
        /// <summary>
		/// 微信到期时间
		/// </summary>
        public string WeChatExpiryDate { get; set; } 
                		
               
        /// <summary>
		/// 行业类型
		/// </summary>
        public string Industry { get; set; } 
                		
               
        /// <summary>
		/// 是否有赠送优惠
		/// </summary>
        public int IsMemRecharge { get; set; } 
                		
               
        /// <summary>
        /// OpenId through description and card_id have no defaults, except OpenId, which starts
        /// empty.
        /// </summary>
        public string OpenId { get; set; } 
                		
               
        /// <summary>
        /// Distinct from dlogo_url, which holds the agent's logo.
        /// </summary>
        public string logo_url { get; set; } 
                		
               
        /// <summary>
        /// Null until assigned.
        /// </summary>
        public string background_pic_url { get; set; } 
                		
               
        /// <summary>
        /// Null until assigned.
        /// </summary>
        public string brand_name { get; set; } 
                		
               
        /// <summary>
        /// Null until assigned.
        /// </summary>
        public string title { get; set; } 
                		
               
        /// <summary>
        /// Null until assigned.
        /// </summary>
        public string custom_cell { get; set; } 
                		
               
        /// <summary>
        /// Null until assigned.
        /// </summary>
        public string description { get; set; } 
                		
               
        /// <summary>
		/// 微信会员二维码
		/// </summary>
        public string memQRcode { get; set; } 
                		
               
        /// <summary>
        /// Null until assigned.
        /// </summary>
        public string card_id { get; set; } 
                		
               
        /// <summary>
		/// 0原版 1微信客户端
		/// </summary>
        public int WebModel { get; set; } 
                		
               
        /// <summary>
		/// 代理商的LOGO
		/// </summary>
        public string dlogo_url { get; set; } 
                		
               
        /// <summary>
		/// WeSmall到期时间
		/// </summary>
        public string WeSmallExpiryDate { get; set; } 
                		
               
        /// <summary>
		/// 所属门店名
		/// </summary>
        public string MainShopName { get; set; } 
                		
               
        /// <summary>
		/// 所属门店ID
		/// </summary>
        public string MainShopId { get; set; } 
                		
               
        /// <summary>
        /// Int flag that starts at 0 from the constructor.
        /// </summary>
        public int IsSuspend { get; set; } 
                		
               
        /// <summary>
		/// 代理商账号类型
		/// </summary>
        public int agentTypeId { get; set; } 
                		
               
        /// <summary>
		/// 类型  0服务号 1订阅号  2海外订阅号 3海外服务号 4小程序
		/// </summary>
        public byte service_type { get; set; } 
                		
               
        /// <summary>
		/// 认证类型  -1未认证 0微信认证 1新浪认证  2腾讯认证  3已资质认证通过但还未通过名称认证  4已资质认证通过、还未通过名称认证，但通过了新浪微博认证  5已资质认证通过、还未通过名称认证，但通过了腾讯微博认证
		/// </summary>
        public int verify_type { get; set; } 
                		
               
        /// <summary>
        /// Single string field; if it holds several numbers, their format is set by whoever writes
        /// it.
        /// </summary>
        public string opmobiles { get; set; } 
                		
               
        /// <summary>
		/// 可写数据库连接字符串
		/// </summary>
        public string WriteDBInfo { get; set; } 
                		
               
        /// <summary>
		/// 可读数据库连接字符串
		/// </summary>
        public string ReadDBInfo { get; set; } 
                		
               
        /// <summary>
        /// The _OutSide pair sits next to WriteDBInfo and ReadDBInfo; connection strings stored
        /// here travel with the entity.
        /// </summary>
        public string WriteDBInfo_OutSide { get; set; } 
                		
               
        /// <summary>
        /// Read-side counterpart of WriteDBInfo_OutSide.
        /// </summary>
        public string ReadDBInfo_OutSide { get; set; } 
                		
               
        /// <summary>
		/// 0：正式 1：体验 2：试用
		/// </summary>
        public int IsExperience { get; set; } 
                		
               
        /// <summary>
		/// 	微信小程序的昵称
		/// </summary>
        public string wechart_nick_name { get; set; } 
                		
               
        /// <summary>
		/// 	微信小程序的头像
		/// </summary>
        public string wechart_head_img { get; set; } 
                		
               
        /// <summary>
		/// 商家微信二维码的图片地址
		/// </summary>
        public string wechart_qrcode_url { get; set; } 
                		
               
        /// <summary>
        /// Int with no default, so it starts at 0.
        /// </summary>
        public int M1Type { get; set; } 
                		
               
        /// <summary>
        /// Defaulted to empty in the constructor.
        /// </summary>
        public string MIShang_MerchantCode { get; set; } 
                		
               
        /// <summary>
        /// No default, so it can be null.
        /// </summary>
        public string orgNo { get; set; } 
                		
               
        /// <summary>
		/// 延保信息字段
		/// </summary>
        public int DelayQty { get; set; } 
                		
               
        /// <summary>
		/// 延保备注
		/// </summary>
        public string ExpiryDateRemark { get; set; } 
           
         
    }
}
