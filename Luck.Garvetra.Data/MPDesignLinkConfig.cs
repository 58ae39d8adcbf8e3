/*
 * Sorts the link items of an mpDesignLinkTemplate document into four lists: goods, member,
 * marketing and other. Each list is filled from the item elements under the matching child, in
 * document order, with duplicates kept. MPDesignLinkModel carries the fields of one item.
 */
using System.Collections.Generic;
using System.Xml;


namespace Luck.Garvetra.Data
{
    public class MPDesignLinkConfig
    {
        /// <summary>
        /// Filled from item elements that are direct children of a goods element directly under
        /// mpDesignLinkTemplate.
        /// </summary>
        public List<MPDesignLinkModel> goods { get; set; }
        public List<MPDesignLinkModel> member { get; set; }
        public List<MPDesignLinkModel> marketing { get; set; }
        public List<MPDesignLinkModel> other { get; set; }

        /// <summary>
        /// Leaves all four lists null, as the other constructor also does when given a null
        /// document.
        /// </summary>
        public MPDesignLinkConfig() { }
        public MPDesignLinkConfig(XmlDocument configXml)
        {
            // Each list is created even when its XPath matches nothing, so a non-null document
            // yields four lists, some possibly empty.
            if (configXml != null)
            {
                XmlNodeList processwNodes = configXml.SelectNodes("//mpDesignLinkTemplate/goods/item");
                goods = new List<MPDesignLinkModel>();
                foreach (XmlNode processNode in processwNodes)
                {
                    MPDesignLinkModel model = new MPDesignLinkModel(processNode);
                    goods.Add(model);
                }

                XmlNodeList processwNodes1 = configXml.SelectNodes("//mpDesignLinkTemplate/member/item");
                member = new List<MPDesignLinkModel>();
                foreach (XmlNode processNode in processwNodes1)
                {
                    MPDesignLinkModel model = new MPDesignLinkModel(processNode);
                    member.Add(model);
                }

                XmlNodeList processwNodes2 = configXml.SelectNodes("//mpDesignLinkTemplate/marketing/item");
                marketing = new List<MPDesignLinkModel>();
                foreach (XmlNode processNode in processwNodes2)
                {
                    MPDesignLinkModel model = new MPDesignLinkModel(processNode);
                    marketing.Add(model);
                }

                XmlNodeList processwNodes3 = configXml.SelectNodes("//mpDesignLinkTemplate/other/item");
                other = new List<MPDesignLinkModel>();
                foreach (XmlNode processNode in processwNodes3)
                {
                    MPDesignLinkModel model = new MPDesignLinkModel(processNode);
                    other.Add(model);
                }
            }
        }
    }
    public class MPDesignLinkModel
    {
        public string name { get; set; }
        public string code { get; set; }
        public string url { get; set; }
        public int type { get; set; }
        public int isEnable { get; set; }

        public MPDesignLinkModel() : base() { }
        /// <summary>
        /// A null node keeps the defaults: null strings and 0 for type and isEnable. Otherwise
        /// name, code, url, type and isEnable must all be present, and type and isEnable must be
        /// integers, or the read throws.
        /// </summary>
        public MPDesignLinkModel(XmlNode processNode)
            : this()
        {
            if (processNode != null)
            {
                name = processNode.Attributes["name"].Value;
                code = processNode.Attributes["code"].Value;
                url = processNode.Attributes["url"].Value;
                type = int.Parse(processNode.Attributes["type"].Value);
                isEnable = int.Parse(processNode.Attributes["isEnable"].Value);
            }
        }
    }
}
