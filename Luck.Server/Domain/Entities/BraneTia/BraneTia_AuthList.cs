namespace Luck.Server.Domain.Entities.BraneTia
{
    /*
	弹出启程,web通过此判断列是否显示
	viewType 状态：1可Select,2页面上显示
	模块权限 按类型1、数据列表2、表单3、平台
*/

    /// <summary>
    /// 权限列表
	/// 
	/// 创建指南:数据库引擎必须为MyISAM,种子必须为1,1
	/// 如何查询最大主键：SELECT MAX(要查的主键字段) FROM (TableName) WITH (TABLOCKX)
	/// 如果存在int在实体对应建的属性修改为nullable：int是对应实体类中的int属性修改为int?
    /// 如果存在bit在实体对应建的属性修改为nullable：bit是对应实体类中的bool属性修改为bool?
    /// 如果存在numeric在实体对应建的属性修改为nullable：numeric是对应实体类中的decimal属性修改为decimal?
	/// </summary>
    
    public class BraneTia_AuthList : BraneTiaEntityBase
    {
        /// <summary>
        /// Permission rows per role and module. ToolBarValue and RowValue are bit masks, with one
        /// bit per action.
        /// </summary>
        public string DepthCode { get; set; }  
        
        /// <summary>
        /// 按位标识：不同的位代表不同的操
        /// </summary>
        public int ToolBarValue { get; set; }

        /// <summary>
        /// 按位标识：不同的位代表不同的操作，查看历史修改
        /// </summary>
        public int RowValue { get; set; }
	
        /// <summary>
        /// 职位
        /// </summary>
        public string RoleId { get; set; }  
        
        /// <summary>
        /// Module the permission applies to.
        /// </summary>
        public int ModelId { get; set; }  
        
        /// <summary>
        /// 公司
        /// </summary>
        public int CompId { get; set; }  
        
        /// <summary>
        /// digitalType滚动翻牌
        /// stringReplace字符替代
        /// notShow不显示
        /// </summary>
        public string FieldList { get; set; }  
        
        /// <summary>
        /// 0标识无操作权限列，1为有权限；第1位编辑(0无1有)、第2位详细(0无1有)
        /// </summary>
        public byte State { get; set; }  
    }
}
