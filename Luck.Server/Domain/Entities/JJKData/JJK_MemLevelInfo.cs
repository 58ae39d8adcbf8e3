namespace Luck.Server.Domain.Entities.JJKData
{
    /// <summary>
    /// 会员档案-会员级别
    /// JJK_MemLevelInfo 实体类
    /// </summary>	
    
    public class JJK_MemLevelInfo   
    {   
        /// <summary>
        /// Sets defaults for a new level so that the rule and name strings are empty rather than
        /// null.
        /// </summary>
        public JJK_MemLevelInfo()
        { 
            // No sign-in points unless this is set.
            SignGive =0;  
            // Empty means no next level is linked; UpLevelName is not set and stays null.
            UpLevelID=string.Empty;   
            // Empty rather than null.
            LevelName=string.Empty;  
            // Empty rather than null. TopUpRules and PointInfo are not set and stay null.
            ConsumptionRules=string.Empty;
        }
                         
        /// <summary>
		/// 级别ID
		/// </summary>
        public string Id { get; set; } 
                		
               
        /// <summary>
		/// 级别名称
		/// </summary>
        public string LevelName { get; set; } 
                		
               
        /// <summary>
		/// 级别余额卡 0否 1是
		/// </summary>
        public byte IsValueCard { get; set; } 
                		
               
        /// <summary>
		/// 起始金额
		/// </summary>
        public decimal StartValue { get; set; } 
                		
               
        /// <summary>
		/// 级别积分卡 0否 1是
		/// </summary>
        public byte IsPointCard { get; set; } 
                		
               
        /// <summary>
		/// 积分获取百分比
		/// </summary>
        public decimal PointPercent { get; set; } 
                		
               
        /// <summary>
		/// 积分储值设置，吃饭开心1积分=1元|1积分=1元，用现金支付,支持积分抵现2积分=1元|1积分=1元，不用于用积分当钱消费
		/// </summary>
        public string PointInfo { get; set; } 
                		
               
        /// <summary>
		/// 级别折扣卡 0否 1是
		/// </summary>
        public byte IsDiscountCard { get; set; } 
                		
               
        /// <summary>
		/// 打折百分比 零售,0.85|套卡/老卡,0.85|会籍卡,0.85|储值卡,0.85|礼品,0.89|寄卖物品,0.9|所有商品,0.9
		/// </summary>
        public string DiscountPercent { get; set; } 
                		
               
        /// <summary>
		/// 级别次数卡 0否 1是
		/// </summary>
        public byte IsCountCard { get; set; } 
                		
               
        /// <summary>
		/// 次数卡充值规则
		/// </summary>
        public string StartCount { get; set; } 
                		
               
        /// <summary>
		/// 级别时长卡 0否 1是
		/// </summary>
        public byte IsTimeCard { get; set; } 
                		
               
        /// <summary>
		/// 时长卡开卡规则 1天 2月 3季 4年
		/// </summary>
        public int TimeCardType { get; set; } 
                		
               
        /// <summary>
		/// 时长卡默认时长
		/// </summary>
        public int TimeCardQty { get; set; } 
                		
               
        /// <summary>
		/// 备注
		/// </summary>
        public string Remark { get; set; } 
                		
               
        /// <summary>
		/// 当前是否有下级 0没有 1有
		/// </summary>
        public byte UpLevelType { get; set; } 
                		
               
        /// <summary>
		/// 级别升级条件
		/// </summary>
        public decimal UpLevelNum { get; set; } 
                		
               
        /// <summary>
		/// 下级级别
		/// </summary>
        public string UpLevelID { get; set; } 
                		
               
        /// <summary>
        /// Name for UpLevelID, with no default.
        /// </summary>
        public string UpLevelName { get; set; } 
                		
               
        /// <summary>
		/// 对应的下级条件设置 0：累计交易次数（进店刷卡消费次数） 1：累计交易金额 2：累计新开单次数
		/// </summary>
        public byte UpLevelDown { get; set; } 
                		
               
        /// <summary>
		/// 是否删除 0正常 1删除
		/// </summary>
        public byte IsDelete { get; set; } 
                		
               
        /// <summary>
		/// 商家ID
		/// </summary>
        public int CompID { get; set; } 
                		
               
        /// <summary>
		/// 购买金额
		/// </summary>
        public decimal SaleMoney { get; set; } 
                		
               
        /// <summary>
		/// 会员消费充值规则
		/// </summary>
        public string TopUpRules { get; set; } 
                		
               
        /// <summary>
		/// 是否固定金额 0不固定 1固定
		/// </summary>
        public byte IsFixedAmount { get; set; } 
                		
               
        /// <summary>
		/// 充值固定金额
		/// </summary>
        public decimal FixedAmount { get; set; } 
                		
               
        /// <summary>
		/// 客户端信息
		/// </summary>
        public string OnlineUserKey { get; set; } 
                		
               
        /// <summary>
        /// Both Point_ fields are strings, so any numeric use requires parsing.
        /// </summary>
        public string Point_Money { get; set; } 
                		
               
        /// <summary>
        /// A string like Point_Money.
        /// </summary>
        public string Point_Point { get; set; } 
                		
               
        /// <summary>
		/// 是否是默认的0 否 1是
		/// </summary>
        public byte IsDefault { get; set; } 
                		
               
        /// <summary>
		/// 签到送积分
		/// </summary>
        public int SignGive { get; set; } 
                		
               
        /// <summary>
		/// 二维码地址
		/// </summary>
        public string WechartImage { get; set; } 
                		
               
        /// <summary>
		/// 会员消费规则
		/// </summary>
        public string ConsumptionRules { get; set; } 
                		
               
        /// <summary>
		/// 操作员ID
		/// </summary>
        public string MasterID { get; set; } 
                		
               
        /// <summary>
		/// 门店ID
		/// </summary>
        public string ShopID { get; set; } 
                		
               
        /// <summary>
		/// 门店名称
		/// </summary>
        public string ShopName { get; set; } 
                		
               
        /// <summary>
		/// 操作员
		/// </summary>
        public string MasterName { get; set; } 
           
         
    }
}
