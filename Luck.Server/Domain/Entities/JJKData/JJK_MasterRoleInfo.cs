namespace Luck.Server.Domain.Entities.JJKData
{
    /// <summary>
    /// 角色
    /// JJK_MasterRoleInfo 实体类
    /// </summary>	
    
    public class JJK_MasterRoleInfo   
    {   
        /// <summary>
        /// No defaults: RoleType starts at 0, which is the "headquarters" code.
        /// </summary>
        public JJK_MasterRoleInfo()
        {
           
                      
        }

                         
        /// <summary>
		/// ID
		/// </summary>
        public string Id { get; set; } 
                		
               
        /// <summary>
		/// 角色名称
		/// </summary>
        public string RoleName { get; set; } 
                		
               
        /// <summary>
		/// 角色类型 0总部 1门店 2美容师 3客服 
		/// </summary>
        public byte RoleType { get; set; } 
                		
               
        /// <summary>
		/// 备注
		/// </summary>
        public string Remark { get; set; } 
                		
               
        /// <summary>
		/// 商家ID
		/// </summary>
        public int CompId { get; set; } 
           
         
    }
}
