namespace Luck.Server.Domain.Entities.JJKData
{
    /// <summary>
    /// 基本档案-商品套餐
    /// JJK_GoodsComboInfo 实体类
    /// </summary>	
    
    public class JJK_GoodsComboInfo   
    {   
        /// <summary>
        /// No defaults: IsDelete starts at 0 (normal), and the numeric fields start at 0.
        /// </summary>
        public JJK_GoodsComboInfo()
        {
           
                      
        }

                         
        /// <summary>
		/// ID
		/// </summary>
        public string Id { get; set; } 
                		
               
        /// <summary>
		/// 套餐编码
		/// </summary>
        public string ComboCode { get; set; } 
                		
               
        /// <summary>
		/// 套餐名称
		/// </summary>
        public string ComboName { get; set; } 
                		
               
        /// <summary>
		/// 数量
		/// </summary>
        public decimal Number { get; set; } 
                		
               
        /// <summary>
		/// 套餐售价
		/// </summary>
        public decimal Price { get; set; } 
                		
               
        /// <summary>
		/// 是否积分 0不积分 1积分
		/// </summary>
        public byte IsPoint { get; set; } 
                		
               
        /// <summary>
		/// 积分比例
		/// </summary>
        public decimal PointType { get; set; } 
                		
               
        /// <summary>
		/// 是否会员折扣
		/// </summary>
        public byte IsDiscount { get; set; } 
                		
               
        /// <summary>
		/// 最低折扣
		/// </summary>
        public decimal MinDiscount { get; set; } 
                		
               
        /// <summary>
		/// 是否删除 0正常 1删除
		/// </summary>
        public byte IsDelete { get; set; } 
                		
               
        /// <summary>
		/// 门店ID
		/// </summary>
        public string ShopID { get; set; } 
                		
               
        /// <summary>
		/// 商家ID
		/// </summary>
        public int CompID { get; set; } 
                		
               
        /// <summary>
		/// 套餐明细
		/// </summary>
        public string ComboDetail { get; set; } 
                		
               
        /// <summary>
		/// 备注
		/// </summary>
        public string Remark { get; set; } 
                		
               
        /// <summary>
		/// 所属分类
		/// </summary>
        public string GoodsClass { get; set; } 
                		
               
        /// <summary>
		/// 商品图片
		/// </summary>
        public string Images { get; set; } 
                		
               
        /// <summary>
		/// 名称代码
		/// </summary>
        public string NameCode { get; set; } 
                		
               
        /// <summary>
        /// OnlineUserKey through MasterName are extra string fields with no defaults.
        /// </summary>
        public string OnlineUserKey { get; set; } 
                		
               
        /// <summary>
        /// Can be null.
        /// </summary>
        public string CompName { get; set; } 
                		
               
        /// <summary>
        /// Can be null.
        /// </summary>
        public string ShopName { get; set; } 
                		
               
        /// <summary>
        /// Name of the class; GoodsClass holds its id.
        /// </summary>
        public string ClassName { get; set; } 
                		
               
        /// <summary>
        /// Spelled MasterId here, but MasterID on other entities; bindings that are case-sensitive
        /// must use this exact spelling.
        /// </summary>
        public string MasterId { get; set; } 
                		
               
        /// <summary>
        /// Paired with MasterId.
        /// </summary>
        public string MasterName { get; set; } 
           
         
    }
}
