using System;

namespace Luck.Server.Domain.Entities.JJKData
{
    /// <summary>
    /// 自定义字段
    /// CustomFieldInfo 实体类
    /// </summary>	
    
    public class JJK_CustomFieldInfo   
    {   
        /// <summary>
        /// The constructor sets nothing, so every string starts null and every int starts at 0.
        /// </summary>
        public JJK_CustomFieldInfo()
        {
           
                      
        }

                         
        /// <summary>
		/// ID
		/// </summary>
        public string Id { get; set; } 
                		
               
        /// <summary>
		/// 类别 0客户 1供应商 2会员
		/// </summary>
        public int Type { get; set; } 
                		
               
        /// <summary>
		/// 字段编码
		/// </summary>
        public string FieldCode { get; set; } 
                		
               
        /// <summary>
		/// 自定义字段名称
		/// </summary>
        public string FieldName { get; set; } 
                		
               
        /// <summary>
		/// 类型1单行文本 2多行文本 3时间 4日期 5单选 6多选 7下拉单选 8下拉多选 9邮箱 10手机 11 身份证 12点赞 13微信OPENID
		/// </summary>
        public int FieldType { get; set; } 
                		
               
        /// <summary>
		/// 选项
		/// </summary>
        public string FieldValue { get; set; } 
                		
               
        /// <summary>
		/// 是否必填
		/// </summary>
        public int IsNull { get; set; } 
                		
               
        /// <summary>
        /// Time is stored as a string, so ordering by it is textual and depends on a fixed format.
        /// </summary>
        public string CreateTime { get; set; } 
                		
               
        /// <summary>
        /// Owning merchant. Queries for one merchant's fields should filter on this value.
        /// </summary>
        public int CompID { get; set; } 
                		
               
        /// <summary>
		/// 0正常 1删除
		/// </summary>
        public int IsDelete { get; set; } 
           
         
    }
}
