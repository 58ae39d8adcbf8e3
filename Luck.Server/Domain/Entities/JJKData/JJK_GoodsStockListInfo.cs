namespace Luck.Server.Domain.Entities.JJKData
{
    /// <summary>
    /// 商品库存统计
    /// JJK_GoodsStockListInfo 实体类
    /// </summary>	
    
    public class JJK_GoodsStockListInfo   
    {   
        /// <summary>
        /// No defaults: ManType starts at 0, which is the "opening balance" code.
        /// </summary>
        public JJK_GoodsStockListInfo()
        {
           
                      
        }

                         
        /// <summary>
		/// ID
		/// </summary>
        public string Id { get; set; } 
                		
               
        /// <summary>
		/// 管理类型 0期初建账 1采购入库 2仓库退货 3采购退货 4盘点报溢 5盘亏报损 6库存调出 7库存调入 8商品迁移
		/// </summary>
        public byte ManType { get; set; } 
                		
               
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
        public decimal Number { get; set; } 
                		
               
        /// <summary>
		/// 报损数量
		/// </summary>
        public decimal LossNumber { get; set; } 
                		
               
        /// <summary>
		/// 报溢数量
		/// </summary>
        public decimal OverflowNumber { get; set; } 
                		
               
        /// <summary>
		/// 商品价格
		/// </summary>
        public decimal GoodsPrice { get; set; } 
                		
               
        /// <summary>
		/// 预留字段1
		/// </summary>
        public decimal ReservedNumber1 { get; set; } 
                		
               
        /// <summary>
		/// 预留字段2
		/// </summary>
        public decimal ReservedNumber2 { get; set; } 
                		
               
        /// <summary>
		/// 预留字段3
		/// </summary>
        public decimal ReservedNumber3 { get; set; } 
                		
               
        /// <summary>
		/// 备注
		/// </summary>
        public string Remark { get; set; } 
                		
               
        /// <summary>
		/// 创建时间
		/// </summary>
        public string CreateTime { get; set; } 
                		
               
        /// <summary>
		/// 商家ID
		/// </summary>
        public int CompID { get; set; } 
                		
               
        /// <summary>
		/// 门店ID
		/// </summary>
        public string ShopID { get; set; } 
                		
               
        /// <summary>
        /// Null when unset.
        /// </summary>
        public string OnlineUserKey { get; set; } 
                		
               
        /// <summary>
		/// 门店名称
		/// </summary>
        public string ShopName { get; set; } 
           
         
    }
}
