namespace Luck.Common.Print
{
    /// <summary>
    /// 播报对象
    /// </summary>
    public class BroadcastDto
    {
        /// <summary>
        /// 播报类型
        /// </summary>
        public int BroadcastType { get; set; }

        /// <summary>
        /// 语音播报内容
        /// </summary>
        public string CallContent { get; set; }

        /// <summary>
        /// 油枪号（云音响用）
        /// </summary>
        public string OilGunNum { get; set; }
    }
}
