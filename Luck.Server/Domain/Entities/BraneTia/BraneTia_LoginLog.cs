namespace Luck.Server.Domain.Entities.BraneTia
{
	/*
来源端 
	PC端->1 
	手机端->2 
	BS端->3 
	WEB端->4 
	API服务端->5
	CAT工具端->6
*/

	public class BraneTia_LoginLog : BraneTiaEntityBase
    {
        /// <summary>
        /// 登录来源
        /// </summary>
        public int Source { get; set; }  
        
        /// <summary>
        /// 版本号
        /// </summary>
        public string VersionNumber { get; set; }  
        
        /// <summary>
        /// 品牌如 purman等
        /// </summary>
        public string Brand { get; set; }  
        
        /// <summary>
        /// 机型 mi 3
        /// </summary>
        public string ModelNumber { get; set; }  
        
        /// <summary>
        /// 系统 android、IOS等
        /// </summary>
        public string OperationSystem { get; set; }  
        
        /// <summary>
        /// 系统版本
        /// </summary>
        public string SystemVersion { get; set; }  
        
        /// <summary>
        /// IP
        /// </summary>
        public string IPAddress { get; set; }  
        
        /// <summary>
        /// Scopes the login to one company. Source uses the numbers listed above.
        /// </summary>
        public int CompID { get; set; }  
        
        /// <summary>
        /// 登录账号
        /// </summary>
        public string LoginAccount { get; set; }  
        
        /// <summary>
        /// The login time.
        /// </summary>
        public long CreateTime { get; set; }  
        
        /// <summary>
        /// 客户端标识
        /// </summary>
        public string UserAgent { get; set; }  
        
        /// <summary>
        /// 省份
        /// </summary>
        public string Province { get; set; }  
        
        /// <summary>
        /// 城市
        /// </summary>
        public string City { get; set; }  
    }

    /// <summary>
    /// The result of looking up a province and city from an IP address.
    /// </summary>
    public class IpCity
    {
        public string Province { get; set; }
        public string City { get; set; }
    }
}
