/*
 * Describes one SMS template by code, name, value, version and sort order, read from the
 * attributes of an XML node by the config loaders, which key it by Code.
 */
using System.Xml;

namespace Luck.Garvetra.Data
{
    /// <summary>
    /// 短信模版
    /// </summary>
    public class SysSMSTemplate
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
        public SysSMSTemplate()
        { }

        /// <summary>
        /// A null node leaves the defaults (null strings, sort 0); every attribute must be present,
        /// since a missing one makes the indexer return null and reading Value throws, and sort
        /// must be an integer string or int.Parse throws FormatException.
        /// </summary>
        public SysSMSTemplate(XmlNode processNode)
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
