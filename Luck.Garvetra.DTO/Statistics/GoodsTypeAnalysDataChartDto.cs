/*
 * Goods class statistics in two shapes: a name-and-amount pair for charts, and a fuller row with
 * class and parent keys, quantity, amount and share.
 */
namespace Luck.Garvetra.DTO.Statistics
{
    public class GoodsTypeAnalysDataChartDto
    {
        public string ClassName { get; set; }
        public decimal TotalMoney { get; set; }
    }
    public class GoodsTypeAnalysDataDto
    {
        public string ClassID { get; set; }
        public string ParentID { get; set; }
        public string ClassName { get; set; }
        public decimal Number { get; set; }
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 占比
        /// </summary>
        public decimal Proportion { get; set; }
    }
}
