namespace Luck.Garvetra.DTO
{
    public class MemCountDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 单品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 可用次数
        /// </summary>
        public int Number { get; set; }
        /// <summary>
        /// 有效期至
        /// </summary>
        public long PassDate { get; set; }
        /// <summary>
        /// 来源门店
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// 是否限制使用消费门店 0 否 1是
        /// </summary>
        public int IsLimit { get; set; }
        
    }
}
