namespace Luck.Server.Domain.Entities.JJKData
{
    /// <summary>
    /// 销售单据
    /// JJK_GoodsBillsInfo 实体类
    /// </summary>	
    
    public class JJK_GoodsBillsInfo   
    {   
        /// <summary>
        /// No defaults: BillType starts at 0, which is not one of the documented codes 1 to 6.
        /// </summary>
        public JJK_GoodsBillsInfo()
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
		/// 单据类型 1零售 2退货 3盘点 4迁移 5赠送 6损耗
		/// </summary>
        public byte BillType { get; set; } 
                		
               
        /// <summary>
		/// 供应商ID
		/// </summary>
        public string SupplierID { get; set; } 
                		
               
        /// <summary>
		/// 总金额
		/// </summary>
        public decimal PurTotalMoney { get; set; } 
                		
               
        /// <summary>
		/// 总数量
		/// </summary>
        public decimal Number { get; set; } 
                		
               
        /// <summary>
		/// OutShop
		/// </summary>
        public string OutShop { get; set; } 
                		
               
        /// <summary>
		/// 迁移方
		/// </summary>
        public string InShop { get; set; } 
                		
               
        /// <summary>
		/// 创建时间
		/// </summary>
        public string CreateTime { get; set; } 
                		
               
        /// <summary>
		/// 备注
		/// </summary>
        public string Remark { get; set; } 
                		
               
        /// <summary>
        /// Merchant key. ShopID, OutShop and InShop are strings.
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
        /// A string field that also appears on most entities here; it is null when unset.
        /// </summary>
        public string OnlineUserKey { get; set; } 
                		
               
        /// <summary>
		/// 供应商
		/// </summary>
        public string SupplierName { get; set; } 
                		
               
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
