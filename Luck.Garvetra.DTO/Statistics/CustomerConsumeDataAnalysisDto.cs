/*
 * Two shapes for customer spending analysis: an input row with discount money, profit and member
 * key, and a summary holding totals, counts and averages, first for members and then for all
 * consumption.
 */
namespace Luck.Garvetra.DTO.Statistics
{
    public class CustomerConsumeDataAnalysisDto
    {
        public decimal DiscountMoney { get; set; }
        public decimal Profit { get; set; }
        public string MemID { get; set; }
    }
    public class CustomerConsumeShowDto
    {
        public decimal MemConsumeTotalAmount { get; set; }
        public int MemConsumeCount { get; set; }

        public decimal MemConsumeAvgAmount { get; set; }
        public decimal MemProfitAvgAmount { get; set; }
        public decimal ConsumeTotalAmount { get; set; }
        public int ConsumeCount { get; set; }

        public decimal ConsumeAvgAmount { get; set; }
        public decimal PofitAvgAmount { get; set; }
    }
}
