namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 会员延期
    /// </summary>
    public class MemCardDelayInputDto
    {
        /// <summary>
        /// Extends a card's validity by DelayNum units of DelayType.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// PassDate is a string here, but a long on MemCardInputDto.
        /// </summary>
        public string PassDate { get; set; }
        public decimal Money { get; set; }
        /// <summary>
        /// MoneyType qualifies the Money charged for the extension.
        /// </summary>
        public int MoneyType { get; set; }
        public string Remark { get; set; }

        /// <summary>
        /// 延期数量
        /// </summary>
        public int DelayNum { get; set; }

        /// <summary>
        /// 延期类型 年/月/日
        /// </summary>
        public int DelayType { get; set; }

        /// <summary>
        /// 0:初始化补偿
        /// 1:当前API版本调用
        /// </summary>
        public int APIVersionNumber { get; set; }
    }
}
