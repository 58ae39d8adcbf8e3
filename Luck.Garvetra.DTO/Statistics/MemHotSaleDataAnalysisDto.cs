/*
 * Rows of goods sales split by member sex, each with goods name, quantity and amount, and a
 * container that keeps separate lists for male and female members.
 */
using System.Collections.Generic;

namespace Luck.Garvetra.DTO.Statistics
{
    public class MemHotSaleDataAnalysisDto
    {
        public int Sex { get; set; }
        public string GoodsName { get; set; }
        public decimal SalesNum { get; set; }
        public decimal ConsumeAmount { get; set; }
    }
    public class MemHotSaleDataAnalysisShowDto
    {
        //男会员消费数据分析
        public List<MemHotSaleDataAnalysisDto> MaleDataAnalysis { get; set; }
        //女会员消费数据分析
        public List<MemHotSaleDataAnalysisDto> FemaleDataAnalysis { get; set; }
    }
}
