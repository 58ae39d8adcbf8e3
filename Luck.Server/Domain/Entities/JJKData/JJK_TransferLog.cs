using Luck.Server.Domain.Entities.BraneTia;

namespace Luck.Server.Domain.Entities.JJKData
{
    /// <summary>
    /// V8转移操作记录
    /// </summary>
    public class JJK_TransferLog
    {
        /// <summary>
        /// 主键
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// JJK公司ID
        /// </summary>
        public int JJKCompID { get; set; }
        /// <summary>
        /// JJK公司Code
        /// </summary>
        public string JJKCompCode { get; set; }
        /// <summary>
        /// JJK公司名称
        /// </summary>
        public string JJKCompName { get; set; }
        /// <summary>
        /// V8公司ID
        /// </summary>
        public int V8CompID { get; set; }
        /// <summary>
        /// V8公司Code
        /// </summary>
        public string V8CompCode { get; set; }
        /// <summary>
        /// V8公司名称
        /// </summary>
        public string V8CompName { get; set; }
        /// <summary>
        /// JJK转V8时间（0未转换）
        /// </summary>
        public long JJKToV8Time { get; set; }
        /// <summary>
        /// V8转JJK时间（0未转换）
        /// </summary>
        public long V8ToJJKTime { get; set; }
        /// <summary>
        /// 操作人
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 状态1已提交，2已处理
        /// </summary>
        public byte State { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 备注（转换结果等）
        /// </summary>
        public string Remark {get; set;}
        /// <summary>
        /// IOS提交订单时间戳
        /// </summary>
        public long TaskOrderStartTime { get; set; }
        /// <summary>
        /// 操作订单人账户姓名
        /// </summary>
        public string TaskOrderUserName { get; set; }
    }
}
