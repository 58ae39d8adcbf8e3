namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 预约项目Dto
    /// </summary>
    public class ReservationItemDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 类别ID
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = false, ErrorMessage = "不可为空")]
        public string ClassID { get; set; }

        /// <summary>
        /// 项目ID
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = false, ErrorMessage = "不可为空")]
        public string GoodsID { get; set; }

        /// <summary>
        /// 项目名称
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// 项目图片
        /// </summary>
        public string GoodsImg { get; set; }

        /// <summary>
        /// 使用门店ID
        /// </summary>
        public string UsedShopID { get; set; }

        /// <summary>
        /// 服务方式
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = false, ErrorMessage = "不可为空")]
        [System.ComponentModel.DataAnnotations.RegularExpression("^(0|1|2)$", ErrorMessage = "服务方式不正确")]
        public int ServiceMode { get; set; }

        /// <summary>
        /// 服务时长
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = false, ErrorMessage = "不可为空")]
        public int ServiceTimes { get; set; }

        /// <summary>
        /// 价格
        /// </summary>
        public decimal? Price { get; set; }

        /// <summary>
        /// 可预约天数
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = false, ErrorMessage = "不可为空")]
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
        /// 排序
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = false, ErrorMessage = "不可为空")]
        public int Sort { get; set; }

        /// <summary>
        /// 计费时长方式（0按项目时长算、1按分钟算）
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = false, ErrorMessage = "不可为空")]
        public int BillMode { get; set; }

        /// <summary>
        /// 最小预约时长（计费时长方式=按分钟算 使用）
        /// </summary>
        public decimal MinAppointmentDuration { get; set; }

        /// <summary>
        /// 最大预约时长（计费时长方式=按分钟算 使用）
        /// </summary>
        public decimal MaxAppointmentDuration { get; set; }

        /// <summary>
        /// 包间区域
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
        /// 可预约时间间隔（分钟）
        /// </summary>
        public decimal? TimeInterval { get; set; }

        /// <summary>
        /// Deposit rule for booking this item; DepositAmount is read according to DepositType.
        /// </summary>
        public int DepositType { get; set; }

        public decimal DepositAmount { get; set; }
    }
}
