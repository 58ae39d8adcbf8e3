namespace Luck.Garvetra.Core
{
    /// <summary>
    /// Reply format with a code that is turned into a message.
    /// </summary>
    public class ToResultJson
    {
        /// <summary>
        /// 1：成功，-1：异常， 0：警告
        /// </summary>
        public int status { get; set; }

        /// <summary>
        /// 约定好的code，从代码库解析成需要的msg
        /// </summary>
        public string code { get; set; }

        /// <summary>The code under the name some services set it.</summary>
        public string errcode { get { return code; } set { code = value; } }

        /// <summary>
        /// code解析出来的描述
        /// </summary>
        public string msg { get; set; }

        /// <summary>The status, code, message and data under the other names the controllers set them (not serialized twice).</summary>
        [Newtonsoft.Json.JsonIgnore]
        public int Status { get { return status; } set { status = value; } }
        [Newtonsoft.Json.JsonIgnore]
        public string Code { get { return code; } set { code = value; } }
        [Newtonsoft.Json.JsonIgnore]
        public string message_code { get { return code; } set { code = value; } }
        [Newtonsoft.Json.JsonIgnore]
        public string message { get { return msg; } set { msg = value; } }
        [Newtonsoft.Json.JsonIgnore]
        public string Message { get { return msg; } set { msg = value; } }
        [Newtonsoft.Json.JsonIgnore]
        public string errmsg { get { return msg; } set { msg = value; } }
        [Newtonsoft.Json.JsonIgnore]
        public object Data { get { return data; } set { data = value; } }

        /// <summary>
        /// 数据，通常是获取或提交后的结果
        /// </summary>
        public object data { get; set; }

        /// <summary>
        /// 拓展返回参数
        /// </summary>
        public object extend { get; set; }

        public ToResultJson()
        {
            // Starts as 0, the warning state, until set.
            this.status = 0;
        }

        /// <summary>Only the status: 1 success, 0 refused.</summary>
        public ToResultJson(int status)
        {
            this.status = status;
        }

        public ToResultJson(int status, string code)
        {
            this.status = status;
            this.code = code;
            // Translated with the default language only; an unknown code becomes its own message.
            this.msg = I18n.E(this.code);
        }

        /// <summary>status 1 for success, else 0.</summary>
        public ToResultJson(bool success, string code) : this(success ? 1 : 0, code)
        {
        }

        public ToResultJson(bool success, string code, string msg) : this(success ? 1 : 0, code, msg)
        {
        }

        public ToResultJson(int status, string code, string message)
        {
            this.status = status;
            this.code = code;
            this.msg = message;
        }

        public ToResultJson(int status, string code, string message, object data)
        {
            this.status = status;
            this.code = code;
            this.msg = message;
            this.data = data;
        }

    }
}
