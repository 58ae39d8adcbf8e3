/*
 * Holds one error entry read from the area, module, code and msg attributes of an XML node, and
 * builds its lookup key by joining the first three.
 */
using System.Xml;

namespace Luck.Garvetra.Data
{
    public class ErrorCode
    {
        #region 内部变量和属性

        private string _area;
        private string _module;
        private string _code;
        private string _msg;

        public string Area
        {
            get { return _area; }
            set { _area = value; }
        }

        public string Module
        {
            get { return _module; }
            set { _module = value; }
        }

        public string Code
        {
            get { return _code; }
            set { _code = value; }
        }

        public string Msg
        {
            get { return _msg; }
            set { _msg = value; }
        }
        #endregion

        #region 构造函数
        public ErrorCode() : base() { }
        /// <summary>
        /// A null node leaves all four fields null. Otherwise each attribute must exist, because a
        /// missing one makes the indexer return null and reading Value then throws.
        /// </summary>
        public ErrorCode(XmlNode processNode)
            : this()
        {
            if (processNode != null)
            {
                _area = processNode.Attributes["area"].Value;
                _module = processNode.Attributes["module"].Value;
                _code = processNode.Attributes["code"].Value;
                _msg = processNode.Attributes["msg"].Value;
            }
        }
        #endregion

        /// <summary>
        /// 错误码
        /// </summary>
        public string ToErrorCode()
        {
            // Joins the parts with no separator: area "1", module "02" and code "003" give
            // "102003". A null part adds nothing.
            return string.Format("{0}{1}{2}", _area, _module, _code);
        }
    }
}
