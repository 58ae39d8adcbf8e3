/*
 * One priced time span of a timed-goods entry, joined to OrderGoodsTimeDetail through
 * GoodsTimeDetailID.
 */
namespace Luck.Garvetra.Domain.Entities
{
    public class OrderGoodsTimePriceTime
    {
        public long Id { get; set; }
        public string CreateUid { get; set; }
        public long CreateTime { get; set; }
        public int CompID { get; set; }
        public long EndTime { get; set; }
        public long GoodsTimeDetailID { get; set; }
        /// <summary>
        /// IsClockStop and IsFirst are int flags of the span.
        /// </summary>
        public int IsClockStop { get; set; }
        public int IsFirst { get; set; }
        public decimal Price { get; set; }
        public long StartTime { get; set; }
        public decimal TotalPrice { get; set; }
    }
}
