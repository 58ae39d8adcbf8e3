namespace Luck.Server.Domain.Entities.JJKData
{
    /// <summary>
    /// 基本档案-商品
    /// JJK_ComboGoodsDetail 实体类
    /// </summary>	
    
    public class JJK_ComboGoodsDetail  
    {   
        /// <summary>
        /// A combo line item. Qty is an int here while StockNum is a decimal, so fractional
        /// quantities cannot be stored in Qty.
        /// </summary>
        public JJK_ComboGoodsDetail()
        {
           
                      
        }

                         
        /// <summary>
        /// String id with no default, null until set.
        /// </summary>
        public string Id { get; set; } 
                		
               
        /// <summary>
		/// 商品类型 1实物商品 2项目
		/// </summary>
        public int GoodsType { get; set; } 
                		
               
        /// <summary>
		/// 商品编码
		/// </summary>
        public string GoodsCode { get; set; } 
                		
               
        /// <summary>
		/// 商品名称
		/// </summary>
        public string GoodsName { get; set; } 
                		
               
        /// <summary>
		/// 数量
		/// </summary>
        public int Qty { get; set; } 
                		
               
        /// <summary>
		/// 库存数量
		/// </summary>
        public decimal StockNum { get; set; } 
           
         
    }
}
