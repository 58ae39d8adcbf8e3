namespace Luck.Server.Domain.Entities.JJKData
{
    /// <summary>
    /// 兑换统计
    /// GiftLogInfo 实体类
    /// </summary>	
    
    public class JJK_GiftLogInfo   
    {   
        /// <summary>
        /// No defaults: RevokeState starts at 0 ("normal"), not at the documented -1 default.
        /// </summary>
        public JJK_GiftLogInfo()
        {
           
                      
        }

                         
        /// <summary>
		/// ID
		/// </summary>
        public string Id { get; set; } 
                		
               
        /// <summary>
		/// 兑换单据编码
		/// </summary>
        public string BillCode { get; set; } 
                		
               
        /// <summary>
		/// 数据同步ID
		/// </summary>
        public string MemID { get; set; } 
                		
               
        /// <summary>
		/// 类别编码 若为会员兑换则对应会员编码
		/// </summary>
        public string CardID { get; set; } 
                		
               
        /// <summary>
		/// 类别名称 若为会员兑换则对应会员名称
		/// </summary>
        public string CardName { get; set; } 
                		
               
        /// <summary>
		/// 兑换数量
		/// </summary>
        public decimal ExcNum { get; set; } 
                		
               
        /// <summary>
		/// 积分数量
		/// </summary>
        public decimal ExcPoint { get; set; } 
                		
               
        /// <summary>
		/// 备注
		/// </summary>
        public string Remark { get; set; } 
                		
               
        /// <summary>
		/// 兑换类型 1积分兑换 2金钱兑换 3人民币兑换
		/// </summary>
        public byte ExcType { get; set; } 
                		
               
        /// <summary>
		/// 创建时间
		/// </summary>
        public string CreateTime { get; set; } 
                		
               
        /// <summary>
        /// Stored as a string like the other times; its format is not enforced here.
        /// </summary>
        public string TransitTime { get; set; } 
                		
               
        /// <summary>
		/// 是否撤销 -1默认 0正常  1撤销 
		/// </summary>
        public byte RevokeState { get; set; } 
                		
               
        /// <summary>
		/// 撤销操作人
		/// </summary>
        public string RevokeMaserID { get; set; } 
                		
               
        /// <summary>
		/// 撤销时间
		/// </summary>
        public string RevokeTime { get; set; } 
                		
               
        /// <summary>
		/// 撤销备注
		/// </summary>
        public string RevokeRemark { get; set; } 
                		
               
        /// <summary>
        /// Merchant scope for this log row.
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
		/// 联系人
		/// </summary>
        public string Name { get; set; } 
                		
               
        /// <summary>
		/// 联系电话
		/// </summary>
        public string Mobile { get; set; } 
                		
               
        /// <summary>
		/// 收货地址
		/// </summary>
        public string Address { get; set; } 
                		
               
        /// <summary>
		/// 快递状态
		/// </summary>
        public string StateTxt { get; set; } 
                		
               
        /// <summary>
		/// 门店名称
		/// </summary>
        public string ShopName { get; set; } 
                		
               
        /// <summary>
		/// 操作员
		/// </summary>
        public string MasterName { get; set; } 
                		
               
        /// <summary>
		/// 订单状态
		/// </summary>
        public int State { get; set; } 
           
         
    }
}
