/*
 * Reads a back-kitchen ticket layout from a ticketTemplate document. The field elements under
 * header, top, centre and bottom become four lists of TicketField, and the single support element
 * becomes one TicketField.
 */
using System.Collections.Generic;
using System.Xml;

namespace Luck.Garvetra.Data
{
    /// <summary>
    /// 后厨小票模板
    /// </summary>
    public class TicketBackKitchenTemplateConfig
    {
        /// <summary>
        /// 头部模块
        /// </summary>
        public List<TicketField> header { get; set; }
        /// <summary>
        /// 顶部模块
        /// </summary>
        public List<TicketField> top { get; set; }
        /// <summary>
        /// 居中模块
        /// </summary>
        public List<TicketField> centre { get; set; }
        /// <summary>
        /// 底部模块
        /// </summary>
        public List<TicketField> bottom { get; set; }

        /// <summary>
        /// A single-node section. Unlike the lists, it is never null after a non-null document is
        /// parsed.
        /// </summary>
        public TicketField support { get; set; }

        /// <summary>
        /// All sections stay null, the same result as the other constructor gives for a null
        /// document.
        /// </summary>
        public TicketBackKitchenTemplateConfig() { }

        public TicketBackKitchenTemplateConfig(XmlDocument configXml)
        {
            // With a non-null document every list is created, and a list is empty when its section
            // has no field elements.
            if (configXml != null)
            {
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
                XmlNodeList processwNodes2 = configXml.SelectNodes("//ticketTemplate/centre/field");
                centre = new List<TicketField>();
                foreach (XmlNode processNode in processwNodes2)
                {
                    TicketField model = new TicketField(processNode);
                    centre.Add(model);
                }
                XmlNodeList processwNodes3 = configXml.SelectNodes("//ticketTemplate/bottom/field");
                bottom = new List<TicketField>();
                foreach (XmlNode processNode in processwNodes3)
                {
                    TicketField model = new TicketField(processNode);
                    bottom.Add(model);
                }
                // SelectSingleNode takes the first support match. With no match it returns null,
                // so support becomes a TicketField with null strings and zero numbers rather than
                // null.
                XmlNode processwNodes4 = configXml.SelectSingleNode("//ticketTemplate/support");
                support = new TicketField(processwNodes4);
            }
        }
    }
}
