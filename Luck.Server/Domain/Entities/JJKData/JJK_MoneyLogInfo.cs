namespace Luck.Server.Domain.Entities.JJKData
{
    /// <summary>
    /// 余额明细
    /// JJK_MoneyLogInfo 实体类
    /// </summary>	
    
    public class JJK_MoneyLogInfo   
    {   
        /// <summary>
        /// Only TransID is defaulted. The amounts start at 0, and PointType starts at 0.
        /// </summary>
        public JJK_MoneyLogInfo()
        {   
            // Empty rather than null.
            TransID=string.Empty;
        }

                         
        /// <summary>
		/// ID
		/// </summary>
        public string Id { get; set; } 
                		
               
        /// <summary>
		/// 单据编码
		/// </summary>
        public string BillCode { get; set; } 
                		
               
        /// <summary>
		/// 会员ID
		/// </summary>
        public string MemID { get; set; } 
                		
               
        /// <summary>
		/// 卡号
		/// </summary>
        public string CardID { get; set; } 
                		
               
        /// <summary>
		/// 交易单号
		/// </summary>
        public string TransID { get; set; } 
                		
               
        /// <summary>
		/// 姓名
		/// </summary>
        public string CardName { get; set; } 
                		
               
        /// <summary>
		/// 期初余额
		/// </summary>
        public decimal StartMoney { get; set; } 
                		
               
        /// <summary>
		/// 余额变化
		/// </summary>
        public decimal ChangeMoney { get; set; } 
                		
               
        /// <summary>
		/// 期末余额
		/// </summary>
        public decimal EndMoney { get; set; } 
                		
               
        /// <summary>
		/// 积分变化类型
		/// </summary>
        public byte PointType { get; set; } 
                		
               
        /// <summary>
		/// 变动原因
		/// </summary>
        public string ChangeInfo { get; set; } 
                		
               
        /// <summary>
		/// 操作时间
		/// </summary>
        public string CreateTime { get; set; } 
                		
               
        /// <summary>
		/// 操作员
		/// </summary>
        public string MasterName { get; set; } 
                		
               
        /// <summary>
		/// 商家ID
		/// </summary>
        public int CompID { get; set; } 
                		
               
        /// <summary>
		/// 门店ID
		/// </summary>
        public string ShopID { get; set; } 
                		
               
        /// <summary>
		/// 操作员ID
		/// </summary>
        public string MasterID { get; set; } 
                		
               
        /// <summary>
        /// Null when unset.
        /// </summary>
        public string OnlineUserKey { get; set; } 
        }
}
