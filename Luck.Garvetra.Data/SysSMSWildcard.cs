/*
 * Describes one SMS placeholder with the same five fields as a template, loaded from XML
 * attributes and keyed by Code in SMSWildcardConfig.
 */
using System.Xml;

namespace Luck.Garvetra.Data
{
    /// <summary>
    /// 短信占位符
    /// </summary>
    public class SysSMSWildcard
    {
        #region Model
        private string _code;
        private string _name;
        private string _value;
        private string _version;
        private int _sort;
        public string Code
        {
            set { _code = value; }
            get { return _code; }
        }
        public string Name
        {
            set { _name = value; }
            get { return _name; }
        }
        public string Value
        {
            set { _value = value; }
            get { return _value; }
        }
        public string Version
        {
            set { _version = value; }
            get { return _version; }
        }
        public int Sort
        {
            set { _sort = value; }
            get { return _sort; }
        }
        #endregion Model
        public SysSMSWildcard()
        { }

        /// <summary>
        /// With a null node every field keeps its default; otherwise a missing attribute throws
        /// NullReferenceException, and a non-numeric sort throws FormatException from int.Parse,
        /// which does accept a leading sign such as -1.
        /// </summary>
        public SysSMSWildcard(XmlNode processNode)
            : this()
        {
            if (processNode != null)
            {
                this._code = processNode.Attributes["code"].Value;
                this._name = processNode.Attributes["name"].Value;
                this._value = processNode.Attributes["value"].Value;
                this._version = processNode.Attributes["version"].Value;
                this._sort = int.Parse(processNode.Attributes["sort"].Value);
            }
        }
    }
}
