/*
 * A scheduled phone reminder for a member card. It holds the contact's name and mobile, when the
 * entry was made, when the call is due, and its status and reason. The due time, ring time and
 * status are strings, not typed values.
 */
using System;

namespace Luck.Server.Domain.Entities.BraneTia
{
    public class BraneTia_CallRemind : BraneTiaEntityBase
    {
        public string CardID { get; set; }  
        
        public string Name { get; set; }  
        
        public string Mobile { get; set; }  
        
        /// <summary>
        /// InTime is a DateTime, while CallTime below holds its moment as text.
        /// </summary>
        public DateTime InTime { get; set; }  
        
        /// <summary>
        /// 时间格式:2016-06-06 12:12:00
        /// </summary>
        public string CallTime { get; set; }  
        
        /// <summary>
        /// 响铃时间(分钟):0，5，30，60
        /// </summary>
        public string MelodyTime { get; set; }  
        
        /// <summary>
        /// 状态:0待执行，1已执行，2手工执行
        /// </summary>
        public string State { get; set; }  
        
        /// <summary>
        /// 备注:通知原因
        /// </summary>
        public string Remark { get; set; }  
        
        /// <summary>
        /// 预约公司，多语言
        /// </summary>
        public int CompID { get; set; }  
    }
}
