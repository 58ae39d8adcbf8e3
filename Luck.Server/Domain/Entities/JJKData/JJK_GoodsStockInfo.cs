/*
 * Holds one stock record of a goods item at a shop: the quantity on hand and the average price,
 * with the goods, class and shop names carried beside their IDs, plus whole-number counts kept as
 * int.
 */
namespace Luck.Server.Domain.Entities.JJKData
{
    /// <summary>
    /// 基本档案-商品库存
    /// JJK_GoodsStockInfo 实体类
    /// </summary>	
    
    public class JJK_GoodsStockInfo   
    {   
        /// <summary>
        /// Sets no defaults, so every string property starts as null and every number as zero until
        /// a caller assigns it.
        /// </summary>
        public JJK_GoodsStockInfo()
        {
           
                      
        }

                         
        /// <summary>
        /// Id is a string, while CompID is an int.
        /// </summary>
        public string Id { get; set; } 
                		
               
        /// <summary>
		/// 商品ID
		/// </summary>
        public string GoodsID { get; set; } 
                		
               
        /// <summary>
		/// 商品编码
		/// </summary>
        public string GoodsCode { get; set; } 
                		
               
        /// <summary>
		/// 商品名称
		/// </summary>
        public string GoodsName { get; set; } 
                		
               
        /// <summary>
		/// 库存数量
		/// </summary>
        public decimal StockNum { get; set; } 
                		
               
        /// <summary>
		/// 平均价
		/// </summary>
        public decimal AveragePrice { get; set; } 
                		
               
        /// <summary>
		/// 商家ID
		/// </summary>
        public int CompID { get; set; } 
                		
               
        /// <summary>
		/// 门店ID
		/// </summary>
        public string ShopID { get; set; } 
                		
               
        /// <summary>
		/// 门店名称
		/// </summary>
        public string ShopName { get; set; } 
                		
               
        /// <summary>
		/// 商品类别ID
		/// </summary>
        public string GoodsClass { get; set; } 
                		
               
        /// <summary>
		/// 商品类别名称
		/// </summary>
        public string ClassName { get; set; } 
                		
               
        public string OnlineUserKey { get; set; } 
                		
               
        /// <summary>
        /// PurchaseNum, LossNumber and OverflowNumber are int, so they hold only whole numbers
        /// while StockNum is decimal; assigning a decimal needs an explicit cast, which drops the
        /// fraction, e.g. 2.5 becomes 2.
        /// </summary>
        public int PurchaseNum { get; set; } 
                		
               
        public int LossNumber { get; set; } 
                		
               
        public int OverflowNumber { get; set; } 
           
         
    }
}
