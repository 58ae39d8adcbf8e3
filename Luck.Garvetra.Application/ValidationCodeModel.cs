using StackExchange.Redis;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Holds the state of one SMS verification-code send to a mobile number; SendTime and
    /// PreSendTime are both millisecond values, so their difference gives the gap between the last
    /// two sends.
    /// </summary>
    public class ValidationCodeModel
    {
        public string Mobiles { get; set; }

        public string Code { get; set; }

        /// <summary>
        /// 验证码下发时间 毫秒
        /// </summary>
        public long SendTime { get; set; }

        /// <summary>
        /// 上一次的下发时间 毫秒
        /// </summary>
        public long PreSendTime { get; set; }

        /// <summary>
        /// 按手机号发送次数
        /// </summary>
        public long SendNum { get; set; }

        /// <summary>
        ///  0发送中 1 发送成功 2 发送失败 
        /// <see cref="ValidationStateEnum"/>
        /// </summary>
        public int State { get; set; }
    }
}
