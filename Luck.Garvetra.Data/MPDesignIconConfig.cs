/*
 * Reads the icon elements under mpDesignIconService/icons into a list of MPDesignIconModel. It
 * keeps the first icon for each code and drops later ones with the same code.
 */
using System.Collections.Generic;
using System.Xml;
using System.Linq;

namespace Luck.Garvetra.Data
{
    public class MPDesignIconConfig
    {
        private List<MPDesignIconModel> _icon;
        public List<MPDesignIconModel> IconList
        {
            get { return _icon; }
            set { _icon = value; }
        }
        public MPDesignIconConfig(XmlDocument configXml)
        {
            _icon = new List<MPDesignIconModel>();
            XmlNodeList processNode = configXml.SelectNodes("//mpDesignIconService/icons/icon");
            foreach (XmlNode node in processNode)
            {
                MPDesignIconModel template = new MPDesignIconModel(node);
                // Scans the icons added so far. Codes compare by ordinal string equality, so "A"
                // and "a" are both kept.
                if (!_icon.Any(p => p.code == template.code))
                {
                    // IconList returns the same list as _icon, so this adds to the list checked
                    // just above.
                    IconList.Add(template);
                }
            }
        }
    }

    public class MPDesignIconModel
    {
        private string _code { get; set; }
        private string _value { get; set; }
        private int _isenable { get; set; }
        public string code
        {
            get { return _code; }
            set { _code = value; }
        }
        public string value
        {
            get { return _value; }
            set { _value = value; }
        }
        public int isEnable
        {
            get { return _isenable; }
            set { _isenable = value; }
        }
        public MPDesignIconModel() : base() { }
        /// <summary>
        /// Needs code, value and isEnable attributes. isEnable must parse as an integer, or
        /// int.Parse throws.
        /// </summary>
        public MPDesignIconModel(XmlNode processNode)
            : this()
        {
            if (processNode != null)
            {
                code = processNode.Attributes["code"].Value;
                value = processNode.Attributes["value"].Value;
                isEnable = int.Parse(processNode.Attributes["isEnable"].Value);
            }
        }
    }

}
