namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Pickup and delivery settings for orders. The times are longs even though the examples show
    /// clock times like 07:00, so the encoding is fixed elsewhere.
    /// </summary>
    public class MPMallOrderReceivingWayOutputDto
    {
        /// <summary>
        /// Settings record key.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 提货人姓名
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 提货人手机
        /// </summary>
        public string Mobile { get; set; }
        /// <summary>
        /// 省
        /// </summary>
        public string Province { get; set; }
        /// <summary>
        /// 市
        /// </summary>
        public string City { get; set; }
        /// <summary>
        /// 区
        /// </summary>
        public string Area { get; set; }
        /// <summary>
        /// 提货人详细地址
        /// </summary>
        public string Address { get; set; }   
        /// <summary>
        /// 物流方式
        /// </summary>
        public int LogisticsWay { get; set; }
        /// <summary>
        /// 发货开始时间 例：07:00
        /// </summary>
        public long ConsignorTime { get; set; }
        /// <summary>
        /// 配送时段 例：8:00-20:00
        /// </summary>
        public long DeliveryTime { get; set; }
        /// <summary>
        /// 配送员名称
        /// </summary>
        public string DeliveryName { get; set; }
        /// <summary>
        /// 同城配送开始时间 例：07:00
        /// </summary>
        public long CityExpressStartTime { get; set; }
        /// <summary>
        /// 同城配送结束时间 例：20:00
        /// </summary>
        public long CityExpressEndTime { get; set; }
        /// <summary>
        /// 自提开始时间 例：07:00
        /// </summary>
        public long WriteOffStartTime { get; set; }
        /// <summary>
        /// 自提结束时间 例：20:00
        /// </summary>
        public long WriteOffEndTime { get; set; }
        /// <summary>
        /// 提货点坐标经度
        /// </summary>
        public decimal Lng { get; set; }
        /// <summary>
        /// 提货点坐标纬度
        /// </summary>
        public decimal Lat { get; set; }
        /// <summary>
        /// 城市编码
        /// </summary>
        public string AreaCode { get; set; }
    }
}
