namespace Luck.Server.Domain.Entities.BraneTia
{
    /// <summary>
    /// A shop projection with the same fields as BraneTia_Shop. Any change here must be mirrored
    /// there.
    /// </summary>
    public class BraneTia_ShopInfo
    {
        /// <summary>
        /// Shop id as a string.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }

        /// <summary>
        /// Province, city and district of the shop.
        /// </summary>
        public string ShopProvince { get; set; }

        public string ShopCity { get; set; }

        public string ShopArea { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// 联系人
        /// </summary>
        public string LinkMan { get; set; }

        /// <summary>
        /// 手机
        /// </summary>
        public string LinkMobile { get; set; }

        /// <summary>
        /// 短信余额
        /// </summary>
        public decimal MessageNumber { get; set; }

        /// <summary>
        /// 彩信余额
        /// </summary>
        public decimal MMSNumber { get; set; }

        /// <summary>
        /// The mail allowance balance.
        /// </summary>
        public decimal MailVolumes { get; set; }

        /// <summary>
        /// 是否启用打印
        /// </summary>
        public byte isPrint { get; set; }

        /// <summary>
        /// 打印标题
        /// </summary>
        public string PrintTitle { get; set; }

        /// <summary>
        /// 打印电话
        /// </summary>
        public string PrintMobile { get; set; }

        /// <summary>
        /// 打印底部
        /// </summary>
        public string PrintFootnote { get; set; }

        /// <summary>
        /// 进销存预警
        /// </summary>
        public decimal JxcInventoryAlarm { get; set; }

        /// <summary>
        /// The time the shop was created.
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// A free-text note about the shop.
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// The company the shop belongs to.
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// Marks the company's head shop.
        /// </summary>
        public byte IsMasterShop { get; set; }

        /// <summary>
        /// Industry of the shop.
        /// </summary>
        public string IndustryId { get; set; }

        /// <summary>
        /// The same lower limit of 1 as in BraneTia_Shop.
        /// </summary>
        private int _PrintNumber;

        /// <summary>
        /// 打印份数
        /// </summary>
        public int PrintNumber
        {
            // Even a default-constructed instance reports 1 copy here.
            get { return _PrintNumber < 1 ? 1 : _PrintNumber; }
            // Values below 1 are stored as 1.
            set { _PrintNumber = value < 1 ? 1 : value; }
        }

        /// <summary>
        /// 门店轮播图片
        /// </summary>
        public string Images { get; set; }
    }
}
