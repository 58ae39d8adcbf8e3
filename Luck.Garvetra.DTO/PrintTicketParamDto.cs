namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 打印标记模型
    /// </summary>
    public class PrintTicketParamDto
    {
        /// <summary>
        /// 公司编码
        /// </summary>
        public string CompCode { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 偏移量
        /// </summary>
        public int LineNum { get; set; }
        /// <summary>
        /// 是否切刀
        /// </summary>
        public int Cut { get; set; }
        /// <summary>
        /// 订单业务类型(0-房费;1-商品)
        /// </summary>
        public int OrderType { get; set; }
        /// <summary>
        /// 是否云打印（0:否 1:是 2B 2:是）
        /// </summary>
        public int IsCloudPrint { get; set; }
        /// <summary>
        /// 云端打印份数
        /// </summary>
        public int PrintNum { get; set; }
        /// <summary>
        /// 打印机编号
        /// </summary>
        public string EquipmentID { get; set; }
        /// <summary>
        /// 订单编号
        /// </summary>
        public string OrderID { get; set; }
        /// <summary>
        /// 判断是否是休息单
        /// </summary>
        public int IsRest { get; set; }
        /// <summary>
        /// 小票打印宽度
        /// </summary>
        public int TicketPageWidth { get; set; }
        /// <summary>
        /// 小票明细单行显示（散客端美容师开单）
        /// </summary>
        public int IsDetailSmall { get; set; }

    }
}
