using System;

namespace Luck.Server.Domain.Entities.JJKData
{
    /// <summary>
    /// 自定义字段值
    /// CustomFieldVal 实体类
    /// </summary>	
    
    public class JJK_CustomFieldVal   
    {   
        /// <summary>
        /// No defaults: strings start null and ints start at 0.
        /// </summary>
        public JJK_CustomFieldVal()
        {
           
                      
        }

                         
        /// <summary>
		/// ID
		/// </summary>
        public string Id { get; set; } 
                		
               
        /// <summary>
		/// 类别 1客户 2供应商 3会员
		/// </summary>
        public int Type { get; set; } 
                		
               
        /// <summary>
        /// Refers to JJK_CustomFieldInfo.Id; both are strings. The Type codes here (1 to 3) differ
        /// from those on the field definition (0 to 2).
        /// </summary>
        public string CustomfieldId { get; set; } 
                		
               
        /// <summary>
		/// 字段名
		/// </summary>
        public string CustomfieldName { get; set; } 
                		
               
        /// <summary>
		/// 内容
		/// </summary>
        public string CustomfieldValue { get; set; } 
                		
               
        /// <summary>
		/// 对应的模型ID
		/// </summary>
        public string ModelId { get; set; } 
                		
               
        /// <summary>
        /// Merchant scope, with ShopID narrowing it further to a shop.
        /// </summary>
        public int CompID { get; set; } 
                		
               
        /// <summary>
		/// 门店ID
		/// </summary>
        public string ShopID { get; set; } 
           
         
    }
}
