using System;

namespace Luck.Server.Domain.Entities.BraneTia
{
    /*
	0: 单据，1：会员，2：卡项，3:商品
*/

    /// <summary>
    /// 自定义字段
	/// 
	/// 创建指南:数据库引擎必须为MyISAM,种子必须为1,1
	/// 如何查询最大主键：SELECT MAX(要查的主键字段) FROM (TableName) WITH (TABLOCKX)
	/// 如果存在int在实体对应建的属性修改为nullable：int是对应实体类中的int属性修改为int?
    /// 如果存在bit在实体对应建的属性修改为nullable：bit是对应实体类中的bool属性修改为bool?
    /// 如果存在numeric在实体对应建的属性修改为nullable：numeric是对应实体类中的decimal属性修改为decimal?
	/// </summary>
    
    public class BraneTia_CustomField : BraneTiaEntityBase
    {
        /// <summary>
        /// 类型
        /// </summary>
        public byte Type { get; set; }  
        
        /// <summary>
        /// 字段编码(YYYYMMDDHHmmssfff+4位随机)
        /// </summary>
        public string FieldCode { get; set; }  
        
        /// <summary>
        /// 字段名
        /// </summary>
        public string FieldName { get; set; }  
        
        /// <summary>
        /// 字段类型:0varchar，1int
        /// </summary>
        public byte FieldType { get; set; }  
        
        /// <summary>
        /// 字段值:最大50长度
        /// </summary>
        public string FieldValue { get; set; }  
        
        /// <summary>
        /// 是否非空:0否,1是
        /// </summary>
        public int IsNull { get; set; }  
        
        /// <summary>
        /// 创建日期
        /// </summary>
        public long CreateTime { get; set; }  
        
        /// <summary>
        /// 公司ID
        /// </summary>
        public int CompID { get; set; }  
        
        /// <summary>
        /// 删除标记
        /// </summary>
        public byte IsDelete { get; set; }  
    }
}
