/*
 * Parses a cloud ticket layout from a ticketTemplate document into single-field sections (logo,
 * footer, qrcode) and field lists (header, top, bottom). Also defines TicketField, the model for
 * one ticket field node that all the ticket and triplicate templates share. Every section is built
 * by handing the matching node to the TicketField constructor.
 */
using System.Collections.Generic;
using System.Xml;

namespace Luck.Garvetra.Data
{
    /// <summary>
    /// 云小票模板
    /// </summary>
    public class TicketCloudTemplateConfig
    {
        public TicketField logo { get; set; }
        /// <summary>
        /// 头部模块
        /// </summary>
        public List<TicketField> header { get; set; }
        /// <summary>
        /// 顶部模块
        /// </summary>
        public List<TicketField> top { get; set; }
        /// <summary>
        /// 底部模块
        /// </summary>
        public List<TicketField> bottom { get; set; }
        public TicketField footer { get; set; }
        /// <summary>
        /// 二维码模块
        /// </summary>
        public TicketField qrcode { get; set; }

        public TicketField support { get; set; }

        public TicketCloudTemplateConfig() { }

        /// <summary>
        /// Reads no centre section, so field elements under ticketTemplate/centre are ignored by
        /// this layout.
        /// </summary>
        public TicketCloudTemplateConfig(XmlDocument configXml)
        {
            if (configXml != null)
            {
                // A missing logo, footer or qrcode node gives a TicketField with default values
                // rather than null, so callers can read its properties without a null check.
                XmlNode logoNode = configXml.SelectSingleNode("//ticketTemplate/logo");
                logo = new TicketField(logoNode);

                // Each list keeps document order and is created even when no field matches.
                XmlNodeList processwNodes = configXml.SelectNodes("//ticketTemplate/header/field");
                header = new List<TicketField>();
                foreach (XmlNode processNode in processwNodes)
                {
                    TicketField model = new TicketField(processNode);
                    header.Add(model);
                }
                XmlNodeList processwNodes1 = configXml.SelectNodes("//ticketTemplate/top/field");
                top = new List<TicketField>();
                foreach (XmlNode processNode in processwNodes1)
                {
                    TicketField model = new TicketField(processNode);
                    top.Add(model);
                }
                XmlNodeList processwNodes3 = configXml.SelectNodes("//ticketTemplate/bottom/field");
                bottom = new List<TicketField>();
                foreach (XmlNode processNode in processwNodes3)
                {
                    TicketField model = new TicketField(processNode);
                    bottom.Add(model);
                }
                XmlNode footerNode = configXml.SelectSingleNode("//ticketTemplate/footer");
                footer = new TicketField(footerNode);
                XmlNode qrcodeNode = configXml.SelectSingleNode("//ticketTemplate/qrcode");
                qrcode = new TicketField(qrcodeNode);
            }
        }
    }

    /// <summary>
    /// Holds the eight attributes of one ticket field node. Every section of the ticket and
    /// triplicate templates is made of these.
    /// </summary>
    public class TicketField
    {
        public string name { get; set; }
        public string key { get; set; }
        public int size { get; set; }
        public string align { get; set; }
        public string value { get; set; }
        public int bold { get; set; }
        public int iscustom { get; set; }
        public int enable { get; set; }

        public TicketField() : base() { }

        /// <summary>
        /// A null node leaves name, key, align and value null and the four numbers 0. Otherwise all
        /// eight attributes must exist, and size, bold, iscustom and enable must parse as integers,
        /// or the read throws.
        /// </summary>
        public TicketField(XmlNode processNode)
            : this()
        {
            if (processNode != null)
            {
                name = processNode.Attributes["name"].Value;
                key = processNode.Attributes["key"].Value;
                size = int.Parse(processNode.Attributes["size"].Value);
                align = processNode.Attributes["align"].Value;
                value = processNode.Attributes["value"].Value;
                bold = int.Parse(processNode.Attributes["bold"].Value);
                iscustom = int.Parse(processNode.Attributes["iscustom"].Value);
                enable = int.Parse(processNode.Attributes["enable"].Value);
            }
        }
    }
}
