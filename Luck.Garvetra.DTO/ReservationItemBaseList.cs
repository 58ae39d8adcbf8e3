namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Minimal item entry used for picking lists.
    /// </summary>
    public class ReservationItemBaseList
    {
        public string Id { get; set; }

        public string GoodsName { get; set; }

        public string RoomName { get; set; }
    }


    public class ReservationItemOutputDto
    {
        /// <summary>
        /// 预约项目ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 类别ID
        /// </summary>
        public string ClassID { get; set; }

        /// <summary>
        /// 类别名称
        /// </summary>
        public string ClassName { get; set; }

        /// <summary>
        /// 项目ID
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// 货品名称
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// 商品图片
        /// </summary>
        public string GoodsImg { get; set; }

        /// <summary>
        /// 使用门店ID
        /// </summary>
        public string UsedShopID { get; set; }

        /// <summary>
        /// 服务方式
        /// </summary>
        public int ServiceMode { get; set; }

        /// <summary>
        /// 服务时长
        /// </summary>
        public int ServiceTimes { get; set; }

        /// <summary>
        /// 价格
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// OldPrice sits beside Price and is non-nullable here, while Price on ReservationItemDto
        /// is nullable.
        /// </summary>
        public decimal OldPrice { get; set; }

        /// <summary>
        /// 可预约天数
        /// </summary>
        public int AvailableTimes { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public int State { get; set; }

        /// <summary>
        /// IsEdit is a string flag, not a bool.
        /// </summary>
        public string IsEdit { get; set; }
    }



    /// <summary>
    /// Short item view used inside an order list.
    /// </summary>
    public class ReservationItemListDto
    {
        public string Id { get; set; }

        public string GoodsName { get; set; }

        public string GoodsImg { get; set; }
    }

    /// <summary>
    /// Paged view that adds the fields for per-minute billing, rooms and goods.
    /// </summary>
    public class ReservationItemPageOutputDto : ReservationItemOutputDto
    {
        /// <summary>
        /// 排序
        /// </summary>
        public int Sort { get; set; }


        /// <summary>
        /// 可预约时间间隔（分钟）
        /// </summary>
        public decimal? TimeInterval { get; set; }

        /// <summary>
        /// 最小预约时长（计费时长方式=按分钟算 使用）
        /// </summary>
        public decimal? MinAppointmentDuration { get; set; }

        /// <summary>
        /// 最大预约时长（计费时长方式=按分钟算 使用）
        /// </summary>
        public decimal? MaxAppointmentDuration { get; set; }

        /// <summary>
        /// 包间区域ID
        /// </summary>
        public string RoomRegionId { get; set; }

        /// <summary>
        /// 包间ID
        /// </summary>
        public string RoomId { get; set; }

        /// <summary>
        /// 包间名称
        /// </summary>
        public string RoomName { get; set; }

        /// <summary>
        /// 计费时长方式（0按项目时长算、1按分钟算）
        /// </summary>
        public int BillMode { get; set; }

        /// <summary>
        /// 计量单位
        /// </summary>
        public string MeasureUnit { get; set; } 

        /// <summary>
        /// 货品类型（1=项目类型）
        /// </summary>
        public int GoodsType { get; set; }

        /// <summary>
        /// 销售价格类型（0=非时价、1=时价货品）
        /// </summary>
        public int SellingPriceType { get; set; }

        /// <summary>
        /// 货品编码
        /// </summary>
        public string GoodsCode { get; set; }

        /// <summary>
        /// Same deposit pair as on ReservationItemDto.
        /// </summary>
        public int DepositType { get; set; }

        public decimal DepositAmount { get; set; }
    }

}
