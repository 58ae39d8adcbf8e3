using Luck.Garvetra.Data.Enums;

namespace Luck.Utils.Printer
{
    /// <summary>
    /// 标签打印参数模型
    /// </summary>
    public class TagPrinterDto
    {
        public TicketTypeEnum ticketType { get; set; }

        public string ticketStr { get; set; }

        /// <summary>
        /// Width is typed as eTicketPageWidth, not the int pageWidth used by the cloud printer
        /// models.
        /// </summary>
        public eTicketPageWidth pageWidth { get; set; }

        /// <summary>
        /// 打印行数
        /// </summary>
        public int LineNum { get; set; }

        /// <summary>
        /// 切刀行数
        /// </summary>
        public int Cut { get; set; }

        /// <summary>
        /// 详细区域字体放大开关
        /// </summary>
        public int IsDetailSmall { get; set; }
    }
}
