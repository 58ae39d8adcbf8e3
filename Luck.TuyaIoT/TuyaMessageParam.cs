namespace Luck.TuyaIoT
{
    using System;

    /// <summary>
    /// 返回消息体
    /// </summary>
    public class TuyaIoTResponseParam
    {
        /// <summary>
        /// 状态码
        /// </summary>
        public int code { get; set; }

        /// <summary>
        /// 是否成功
        /// </summary>
        public bool success { get; set; }

        /// <summary>
        /// 消息
        /// </summary>
        public string msg { get; set; }
        /// <summary>
        /// Chinese message filled in from code after deserializing; it is not part of the response.
        /// </summary>
        public string msg_zh { get; set; }

        /// <summary>
        /// 结果
        /// </summary>
        public Object result { get; set; }

        /// <summary>
        /// 数据json
        /// </summary>
        public string resultjson { get; set; }
    }

    /// <summary>
    /// One command in a device command request; value is an object so it can be a bool, number or
    /// string.
    /// </summary>
    public class TuyaDeviceCommand
    {
        public string code { get; set; }
        public Object value { get; set; }
    }
}
