/*
 * Parses two print layouts. TicketTemplateConfig reads a ticketTemplate document into every
 * section the ticket configs use: logo, footer, qrcode and support as single fields, and header,
 * top, centre and bottom as field lists. TriplicateTemplateConfig reads a triplicateTemplate
 * document into header, top, center and bottom lists plus a footer. Each section is a TicketField
 * or a list of them, built in document order.
 */
using System.Collections.Generic;
using System.Xml;

namespace Luck.Garvetra.Data
{
    /// <summary>
    /// 普通小票模板
    /// </summary>
    public class TicketTemplateConfig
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
        /// 居中模块
        /// </summary>
        public List<TicketField> centre { get; set; }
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
        /// <summary>
        /// Leaves every section null, as the parsing constructor also does when given a null
        /// document.
        /// </summary>
        public TicketTemplateConfig() { }

        public TicketTemplateConfig(XmlDocument configXml)
        {
            if (configXml != null)
            {
                // Each single-node section uses the first match. When there is none, the
                // TicketField gets default values instead of being null, so a non-null document
                // never leaves a section null.
                XmlNode logoNode = configXml.SelectSingleNode("//ticketTemplate/logo");
                logo = new TicketField(logoNode);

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
                // Matches centre with the British spelling. The triplicate layout uses center, so
                // the two documents are not interchangeable for this section.
                XmlNodeList processwNodes2 = configXml.SelectNodes("//ticketTemplate/centre/field");
                centre = new List<TicketField>();
                foreach (XmlNode processNode in processwNodes2)
                {
                    TicketField model = new TicketField(processNode);
                    centre.Add(model);
                }
                // Bottom fields keep their document order. Nothing here sorts them or filters them
                // by enable.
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
                XmlNode processwNodes4 = configXml.SelectSingleNode("//ticketTemplate/support");
                support = new TicketField(processwNodes4);
            }
        }
    }

    /// <summary>
    /// Triplicate layout. It has no logo, qrcode or support sections, and its root path is
    /// triplicateTemplate, so a ticketTemplate document yields empty lists and a default footer.
    /// </summary>
    public class TriplicateTemplateConfig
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
        public List<TicketField> center { get; set; }
        /// <summary>
        /// 底部模块
        /// </summary>
        public List<TicketField> bottom { get; set; }

        public TicketField footer { get; set; }

        public TriplicateTemplateConfig() { }

        /// <summary>
        /// A null document leaves every section null. For a non-null document, every field element
        /// must carry all eight TicketField attributes, or the whole parse throws and no object is
        /// returned.
        /// </summary>
        public TriplicateTemplateConfig(XmlDocument configXml)
        {
            if (configXml != null)
            {
                XmlNodeList processwNodes = configXml.SelectNodes("//triplicateTemplate/header/field");
                header = new List<TicketField>();
                foreach (XmlNode processNode in processwNodes)
                {
                    TicketField model = new TicketField(processNode);
                    header.Add(model);
                }
                XmlNodeList processwNodes1 = configXml.SelectNodes("//triplicateTemplate/top/field");
                top = new List<TicketField>();
                foreach (XmlNode processNode in processwNodes1)
                {
                    TicketField model = new TicketField(processNode);
                    top.Add(model);
                }
                // Only field elements directly under triplicateTemplate/center are read. A centre
                // element in this document is ignored.
                XmlNodeList processwNodes2 = configXml.SelectNodes("//triplicateTemplate/center/field");
                center = new List<TicketField>();
                foreach (XmlNode processNode in processwNodes2)
                {
                    TicketField model = new TicketField(processNode);
                    center.Add(model);
                }
                XmlNodeList processwNodes3 = configXml.SelectNodes("//triplicateTemplate/bottom/field");
                bottom = new List<TicketField>();
                foreach (XmlNode processNode in processwNodes3)
                {
                    TicketField model = new TicketField(processNode);
                    bottom.Add(model);
                }
                // A missing footer yields a TicketField with default values. If there are several
                // footers, only the first is read.
                XmlNode processNode2 = configXml.SelectSingleNode("//triplicateTemplate/footer");
                footer = new TicketField(processNode2); 
            }
        }
    }
}
