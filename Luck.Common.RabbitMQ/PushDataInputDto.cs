namespace Luck.Common.RabbitMQ
{
    /// <summary>
    /// Exchange and Queue are turned into broker names by their enum member names, and PushData is
    /// the message body.
    /// </summary>
    public class PushDataInputDto
    {
        /// <summary>
        /// 交换机名称
        /// </summary>
        public ExchangeNameType Exchange { get; set; }

        /// <summary>
        /// 队列类型
        /// </summary>
        public QueueType Queue { get; set; }

        /// <summary>
        /// 推送数据
        /// </summary>
        public PushDataBodyDto PushData { get; set; }
    }


    /// <summary>
    /// Serialized as JSON with these lowercase property names, which are the field names consumers
    /// see. printMsg is an object, so whatever shape it holds is serialized as it is.
    /// </summary>
    public class PushDataBodyDto
    {
        /// <summary>
        /// 用户账号
        /// </summary>
        public string alias { get; set; }

        /// <summary>
        /// 打印内容
        /// </summary>
        public object printMsg { get; set; }

        /// <summary>
        /// 语音内容
        /// </summary>
        public string voiceMsg { get; set; }

        /// <summary>
        /// 推送时间，微秒
        /// </summary>
        public long pushTime { get; set; }

        /// <summary>
        /// 推送渠道，F是福建模式push
        /// </summary>
        public string extra { get; set; }
        /// <summary>
        /// 包名
        /// </summary>
        public string packageName { get; set; }

        /// <summary>
        /// 送餐员送达凭证，上传图片文件后的文件名
        /// </summary>
        public string billCode { get; set; }

    }

}
