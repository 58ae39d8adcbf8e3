namespace Luck.Server.Domain.Entities.JJKData
{
    /// <summary>
    /// 会员地址
    /// JJK_MemAddressInfo 实体类
    /// </summary>	
    
    public class JJK_MemAddressInfo   
    {   
        /// <summary>
        /// No defaults: ad_IsDefault starts at 0 (not the default address). CompID is an int even
        /// though its comment reads "shop".
        /// </summary>
        public JJK_MemAddressInfo()
        {
           
                      
        }

                         
        /// <summary>
		/// Id
		/// </summary>
        public string ad_Id { get; set; } 
                		
               
        /// <summary>
		/// 收货人
		/// </summary>
        public string ad_name { get; set; } 
                		
               
        /// <summary>
		/// 手机
		/// </summary>
        public string ad_mobile { get; set; } 
                		
               
        /// <summary>
		/// 地址
		/// </summary>
        public string ad_address { get; set; } 
                		
               
        /// <summary>
		/// 是否默认 0否 1默认
		/// </summary>
        public byte ad_IsDefault { get; set; } 
                		
               
        /// <summary>
		/// 会员ID
		/// </summary>
        public string MemId { get; set; } 
                		
               
        /// <summary>
		/// 门店ID
		/// </summary>
        public int CompID { get; set; } 
                		
               
        /// <summary>
		/// 地址编码
		/// </summary>
        public string ad_addressCode { get; set; } 
           
         
    }
}
