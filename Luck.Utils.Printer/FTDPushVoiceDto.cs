namespace Luck.Utils.Printer
{
    /// <summary>
    /// Voice parameters for a push: brand, amount, printer serial and voice type.
    /// </summary>
    public class FTDPushVoiceDto
    {
        /// <summary>
        /// 品牌
        /// </summary>
        public string Brand { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public decimal Money { get; set; }
        /// <summary>
        /// 编号
        /// </summary>
        public string SN { get; set; }
        /// <summary>
        /// 语音类型
        /// 1-收款语音
        /// 2-门店名称语音
        /// </summary>
        public int VoiceType { get; set; }
    }
}
