namespace Luck.Server.Domain.Entities.JJKData
{
    /// <summary>
    /// 会员延期日志
    /// JJK_MemDelayLogInfo 实体类
    /// </summary>	
    
    public class JJK_MemDelayLogInfo   
    {   
        /// <summary>
        /// No defaults are set. Note the field spelling CreatTime.
        /// </summary>
        public JJK_MemDelayLogInfo()
        {
           
                      
        }

                         
        /// <summary>
		/// 主键ID
		/// </summary>
        public string Id { get; set; } 
                		
               
        /// <summary>
		/// 卡号
		/// </summary>
        public string CardID { get; set; } 
                		
               
        /// <summary>
		/// 原始有效期
		/// </summary>
        public string PassDate { get; set; } 
                		
               
        /// <summary>
		/// 延长日期
		/// </summary>
        public string DelayTime { get; set; } 
                		
               
        /// <summary>
		/// 商家ID
		/// </summary>
        public int CompID { get; set; } 
                		
               
        /// <summary>
		/// 操作员ID
		/// </summary>
        public string MasterID { get; set; } 
                		
               
        /// <summary>
		/// 门店ID
		/// </summary>
        public string ShopID { get; set; } 
                		
               
        /// <summary>
		/// 操作备注
		/// </summary>
        public string Remark { get; set; } 
                		
               
        /// <summary>
		/// 操作时间
		/// </summary>
        public string CreatTime { get; set; } 
                		
               
        /// <summary>
		/// 金额
		/// </summary>
        public decimal Money { get; set; } 
                		
               
        /// <summary>
		/// 付款方式 现金 微信 支付宝
		/// </summary>
        public string MoneyType { get; set; } 
                		
               
        /// <summary>
        /// Null when unset.
        /// </summary>
        public string OnlineUserKey { get; set; } 
           
         
    }
}
