using System.Collections.Generic;

namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 微信接口返回的错误码与错误信息
    /// </summary>
    public class ErrorMessage
    {
        /// <summary>
        /// 常见错误码的中文说明
        /// </summary>
        private static readonly Dictionary<int, string> ChineseMessages = new Dictionary<int, string>
        {
            { -1, "系统繁忙，请稍候再试" },
            { 0, "请求成功" },
            { 40001, "获取access_token时AppSecret错误，或者access_token无效" },
            { 40003, "不合法的OpenID" },
            { 40037, "不合法的模板ID" },
            { 42001, "access_token超时" },
            { 43004, "需要接收者关注" },
            { 45009, "接口调用超过限制" },
            { 47003, "模板参数不准确" },
            { 48001, "api功能未授权" }
        };

        /// <summary>
        /// The parameterless constructor lets a JSON deserializer create the object before filling
        /// errcode and errmsg.
        /// </summary>
        public ErrorMessage()
        {
        }

        public ErrorMessage(int errcode, string errmsg)
        {
            this.errcode = errcode;
            this.errmsg = errmsg;
        }

        public int errcode { get; set; }

        public string errmsg { get; set; }

        /// <summary>
        /// 错误码为 0 即成功
        /// </summary>
        public bool IsSuccess
        {
            // Only errcode decides success; errcode 0 counts as success whatever errmsg says.
            get { return errcode == 0; }
        }

        /// <summary>
        /// 错误码的中文说明，未收录的错误码取 errmsg
        /// </summary>
        public string ChineseMessage
        {
            get
            {
                string message;
                // Unlisted codes fall back to errmsg, which stays null if the reply had none.
                return ChineseMessages.TryGetValue(errcode, out message) ? message : errmsg;
            }
        }

        public override string ToString()
        {
            // Formats code then message, e.g. errcode 40003 and errmsg "x" give "40003:x".
            return errcode + ":" + errmsg;
        }
    }
}
