/*
 * Carries a page response made of status, code, message, count and payload; the constructors
 * differ only in which of these they fill.
 */
namespace Luck.Garvetra.Core
{
    /// <summary>
    /// 返回给页面的数据
    /// status：1代表正常，其他表示异常；
    /// msg：若status为1，则为操作成功后的提示，否则为操作失败的原因；
    /// total：若为复合数据，则表示总数量
    /// obj：列表复合数据对象，字面意思，基本用不到，为了兼容老数据保留
    /// data：任意对象数据
    /// </summary>
    public class ToClientJson
    {
        public int status { get; set; }
        public string code { get; set; }
        public string msg { get; set; }
        public int total { get; set; }
        public object obj { get; set; }
        public object data { get; set; }

        /// <summary>
        /// Leaves status at 0, which the summary counts as not normal, so callers must set it to 1
        /// for success.
        /// </summary>
        public ToClientJson()
        {
            this.total = 0;
            this.obj = null;
            this.data = null;
        }

        /// <summary>
        /// No constructor sets code, so callers assign it directly; each overload sets total to 0
        /// and obj to null unless they are passed.
        /// </summary>
        public ToClientJson(int status, string msg)
        {
            this.status = status;
            this.msg = msg;
            this.total = 0;
            this.obj = null;
            this.data = null;
        }

        public ToClientJson(int status, string msg, object data)
        {
            this.status = status;
            this.msg = msg;
            this.total = 0;
            this.obj = null;
            this.data = data;
        }

        public ToClientJson(int status, string msg, int total, object data)
        {
            this.status = status;
            this.msg = msg;
            this.total = total;
            this.obj = null;
            this.data = data;
        }

        public ToClientJson(int status, string msg, int total, object obj, object data)
        {
            this.status = status;
            this.msg = msg;
            this.total = total;
            this.obj = obj;
            this.data = data;
        }
    }
}
