/*
 * Two settings models for a cloud print job carry the same fields, including the ticket text,
 * copies, voice count and cut setting. They differ only in ticketType: CloudPrinterDto types it as
 * TicketTypeEnum, CloudPrinterParameterDto as a plain int, so moving a value between them needs an
 * explicit cast.
 */
using Luck.Garvetra.Data.Enums;

namespace Luck.Utils.Printer
{
    /// <summary>
    /// 云端打印参数模型
    /// </summary>
    public class CloudPrinterDto
    {
        public int pageWidth { get; set; }
        public string brand { get; set; }
        public int copies { get; set; }
        public int voiceCnt { get; set; }
        public string msn { get; set; }
        public int line { get; set; }
        public int cut { get; set; }
        public int VoiceType { get; set; }
        public TicketTypeEnum ticketType { get; set; }
        public string ticket { get; set; }
    }

    /// <summary>
    /// 云端打印参数模型
    /// </summary>
    public class CloudPrinterParameterDto
    {
        public int pageWidth { get; set; }
        public string brand { get; set; }
        public int copies { get; set; }
        public int voiceCnt { get; set; }
        public string msn { get; set; }
        public int line { get; set; }
        public int cut { get; set; }
        public int VoiceType { get; set; }
        public int ticketType { get; set; }
        public string ticket { get; set; }
    }
}
