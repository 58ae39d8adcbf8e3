namespace Luck.Server.Domain.Entities.JJKData
{
    /// <summary>
    /// 礼品兑换
    /// GiftListsInfo 实体类
    /// </summary>	
    
    public class JJK_GiftListsInfo   
    {   
        /// <summary>
        /// No defaults are set, so ExcType and GiftType start at 0, which lies outside their
        /// documented codes.
        /// </summary>
        public JJK_GiftListsInfo()
        {
           
                      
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
		/// 批次编码
		/// </summary>
        public string BatchCode { get; set; } 
                		
               
        /// <summary>
		/// 商品ID
		/// </summary>
        public string GiftID { get; set; } 
                		
               
        /// <summary>
		/// 商品类型 1商品 2礼品 3折扣 4电子卡券
		/// </summary>
        public byte GiftType { get; set; } 
                		
               
        /// <summary>
		/// 商品编码
		/// </summary>
        public string GiftCode { get; set; } 
                		
               
        /// <summary>
		/// 商品名称
		/// </summary>
        public string GiftName { get; set; } 
                		
               
        /// <summary>
		/// 所需积分
		/// </summary>
        public decimal GiftPoint { get; set; } 
                		
               
        /// <summary>
		/// 兑换数量
		/// </summary>
        public decimal ExcNum { get; set; } 
                		
               
        /// <summary>
        /// Merchant key as an int, while ShopId is a string.
        /// </summary>
        public int CompID { get; set; } 
                		
               
        /// <summary>
		/// 门店ID
		/// </summary>
        public string ShopId { get; set; } 
                		
               
        /// <summary>
		/// 1积分兑换 2金钱兑换 3人民币兑换
		/// </summary>
        public byte ExcType { get; set; } 
           
         
    }
}
