using Luck.Garvetra.Core;

namespace Luck.Utils.Printer
{
    /// <summary>
    /// App认证信息+打印机SNkey
    /// </summary>
    public class PrinterModel
    {

        /// <summary>
        /// 开发者ID
        /// </summary>
        public string APPID { get; set; }
        /// <summary>
        /// 应用Key 
        /// </summary>
        public string APPKEY { get; set; }
        /// <summary>
        /// 打印机SN
        /// </summary>
        public string SN { get; set; }
        /// <summary>
        /// 飞蛾打印机SNkey
        /// </summary>
        public string SKEY { get; set; }
    }
    /// <summary>
    /// 打印内容
    /// </summary>
    public class PrinterPushData : PrinterModel
    {
        /// <summary>
        /// 打印份数
        /// </summary>
        public int Copies { get; set; }
        /// <summary>
        /// 打印内容
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 语音内容
        /// </summary>
        public string Voice { get; set; }
        /// <summary>
        /// 语音播放次数，易联云专用
        /// </summary>
        public int VoiceCnt { get; set; }
        /// <summary>
        /// 进纸长度，易联云专用
        /// </summary>
        public int Cut { get; set; }
        /// <summary>
        /// 备用
        /// </summary>
        public int Line { get; set; }
        /// <summary>
        /// 打印车归类型，易联云专用
        /// </summary>
        public int VoiceType { get; set; }

        /// <summary>
        /// 打印机
        /// </summary>
        public eCloudPrinter printer { get; set; }
        /// <summary>
        /// 打印机类型
        /// </summary>
        public eTicketPageWidth pageWidth { get; set; }
    }
}
