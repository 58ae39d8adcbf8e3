namespace Luck.Server.Domain.Entities
{
    /// <summary>
    /// 发送记录列表返回对象
    /// </summary>
    public class SmsHisLogChildDto
    {
        /// <summary>
        /// 发送记录
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// 号码
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// 条数
        /// </summary>
        public string SmsCount { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 发送日期
        /// </summary>
        public long CreateTime { get; set; }
    }
}
