/*
 * A flat row type for hot-selling goods analysis, and a container that holds two lists of those
 * rows, one for members and one for walk-in customers; other code fills both lists.
 */
using System;
using System.Collections.Generic;

namespace Luck.Garvetra.DTO.Statistics
{
    public class GoodsHotSaleDataAnalysisDto
    {
        /// <summary>
        /// MemID, Sex and ShopID let one row describe the member, sex and shop behind a sale, and
        /// GoodsType marks the kind of goods sold.
        /// </summary>
        public string MemID { get; set; }
        public int Sex { get; set; }
        public string ShopID { get; set; }
        public string SortId { get; set; }
        public string NameCode { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public decimal SalesNum { get; set; }
        public decimal ConsumeAmount { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public decimal Price { get; set; }
        public decimal XPrice { get; set; }
        public int GoodsType { get; set; }

        public string CreateUid { get; set; }
        public string UserName { get; set; }
    }
    public class GoodsHotSaleDataAnalysisShowDto
    {
        //会员消费数据分析
        public List<GoodsHotSaleDataAnalysisDto> MemDataAnalysis { get; set; }
        //散客消费数据分析
        public List<GoodsHotSaleDataAnalysisDto> SankeDataAnalysis { get; set; }
    }
}
