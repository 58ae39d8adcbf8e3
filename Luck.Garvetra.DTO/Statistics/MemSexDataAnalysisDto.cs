/*
 * An input row for spending by member sex, carrying discount money, profit, sex, revoke state and
 * order type, and a summary of totals, counts and averages for male and for female members.
 */
namespace Luck.Garvetra.DTO.Statistics
{
    public class MemSexDataAnalysisDto
    {
        public decimal DiscountMoney { get; set; }
        public decimal Profit { get; set; }
        public int Sex { get; set; }
        /// <summary>
        /// RevokeState and OrderType are plain ints; their meaning is set by the code that reads
        /// them.
        /// </summary>
        public int RevokeState { get; set; }
        public int OrderType { get; set; }
    }
    public class MemSexDataAnalysisShowDto
    {
        public decimal MaleConsumeTotalAmount { get; set; }
        public int MaleConsumeCount { get; set; }
        public decimal MaleConsumeAvgAmount { get; set; }
        public decimal MaleProfitAvgAmount { get; set; }
        public decimal FemaleConsumeTotalAmount { get; set; }
        public int FemaleConsumeCount { get; set; }
        public decimal FemaleConsumeAvgAmount { get; set; }
        public decimal FemaleProfitAvgAmount { get; set; }
    }
}
