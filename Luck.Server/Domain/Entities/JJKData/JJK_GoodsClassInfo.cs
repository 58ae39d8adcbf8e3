namespace Luck.Server.Domain.Entities.JJKData
{
    /// <summary>
    /// 基本档案-商品分类
    /// JJK_GoodsClassInfo 实体类
    /// </summary>	
    
    public class JJK_GoodsClassInfo   
    {   
        /// <summary>
        /// No defaults. ParentID and ParentList both describe the hierarchy and must be kept
        /// consistent with each other when a class is moved.
        /// </summary>
        public JJK_GoodsClassInfo()
        {
           
                      
        }

                         
        /// <summary>
		/// ID
		/// </summary>
        public string Id { get; set; } 
                		
               
        /// <summary>
		/// 名称
		/// </summary>
        public string ClassName { get; set; } 
                		
               
        /// <summary>
		/// 上一级ID
		/// </summary>
        public string ParentID { get; set; } 
                		
               
        /// <summary>
		/// 上级关系
		/// </summary>
        public string ParentList { get; set; } 
                		
               
        /// <summary>
		/// 商家ID
		/// </summary>
        public int CompID { get; set; } 
                		
               
        /// <summary>
		/// 门店ID
		/// </summary>
        public string ShopID { get; set; } 
                		
               
        /// <summary>
		/// 创建时间
		/// </summary>
        public string CreateTime { get; set; } 
                		
               
        /// <summary>
		/// 排序
		/// </summary>
        public int TypeSort { get; set; } 
                		
               
        /// <summary>
        /// Null when unset.
        /// </summary>
        public string OnlineUserKey { get; set; } 
                		
               
        /// <summary>
		/// 操作员ID
		/// </summary>
        public string MasterID { get; set; } 
                		
               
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
