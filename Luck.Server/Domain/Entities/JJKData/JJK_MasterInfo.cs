namespace Luck.Server.Domain.Entities.JJKData
{
    /// <summary>
    /// 操作员
    /// JJK_MasterInfo 实体类
    /// </summary>	
    
    public class JJK_MasterInfo   
    {   
        /// <summary>
        /// No defaults are set; State and IsValidate start at 0.
        /// </summary>
        public JJK_MasterInfo()
        {
           
                      
        }

                         
        /// <summary>
		/// ID
		/// </summary>
        public string Id { get; set; } 
                		
               
        /// <summary>
		/// 管理员账号
		/// </summary>
        public string MasterAccount { get; set; } 
                		
               
        /// <summary>
		/// 管理员名称
		/// </summary>
        public string MasterName { get; set; } 
                		
               
        /// <summary>
		/// 密码
		/// </summary>
        public string Password { get; set; } 
                		
               
        /// <summary>
		/// 角色ID
		/// </summary>
        public string RoleId { get; set; } 
                		
               
        /// <summary>
		/// 角色名称
		/// </summary>
        public string RoleName { get; set; } 
                		
               
        /// <summary>
		/// 固定电话
		/// </summary>
        public string Phone { get; set; } 
                		
               
        /// <summary>
		/// 手机
		/// </summary>
        public string Mobile { get; set; } 
                		
               
        /// <summary>
		/// 地址
		/// </summary>
        public string Address { get; set; } 
                		
               
        /// <summary>
		/// 是否允许编辑
		/// </summary>
        public int State { get; set; } 
                		
               
        /// <summary>
		/// 备注
		/// </summary>
        public string Remark { get; set; } 
                		
               
        /// <summary>
		/// 创建时间
		/// </summary>
        public string CreateTime { get; set; } 
                		
               
        /// <summary>
		/// 最后登录
		/// </summary>
        public string LoginTime { get; set; } 
                		
               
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
                		
               
        /// <summary>
        /// Int that starts at 0.
        /// </summary>
        public int IsValidate { get; set; } 
        }
}
