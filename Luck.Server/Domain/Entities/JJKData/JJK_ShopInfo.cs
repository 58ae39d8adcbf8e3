/*
 * Holds one shop's profile and settings: address and contact, message and mail counts, print
 * options, images, terminal and licence fields and an outside store code. The constructor gives
 * TicketSize 580, sets IsMasterShop to 0 and makes three strings empty; every other string starts
 * null.
 */
namespace Luck.Server.Domain.Entities.JJKData
{
    /// <summary>
    /// 店 铺信息
    /// </summary>
    public class JJK_ShopInfo
    {
        public JJK_ShopInfo()
        {
            // Any instance built without setting TicketSize carries 580 rather than 0.
            TicketSize = 580;
            // IsMasterShop is a byte flag; 0 is also its default, so this line only makes it
            // explicit.
            IsMasterShop = 0;
            // Only ShopImage, EventSign and MiShangStoreCode start empty; LogoImage and CodeImage
            // stay null, so readers check for null as well as empty.
            ShopImage = string.Empty;
            EventSign = string.Empty;
            MiShangStoreCode = string.Empty;
        }
        public string Id { get; set; }
        public string ShopName { get; set; }
        public string ShopProvince { get; set; }
        public string ShopCity { get; set; }
        public string ShopArea { get; set; }
        public string Address { get; set; }
        public string LinkMan { get; set; }
        public string LinkMobile { get; set; }
        /// <summary>
        /// MessageNumber, MMSNumber, MailVolumes and JxcInventoryAlarm are decimals rather than
        /// ints.
        /// </summary>
        public decimal MessageNumber { get; set; }
        public decimal MMSNumber { get; set; }
        public decimal MailVolumes { get; set; }
        public decimal JxcInventoryAlarm { get; set; }
        public string Remark { get; set; }
        public string CreateTime { get; set; }
        public int CompID { get; set; }
        public byte IsMasterShop { get; set; }
        public byte IsPrint { get; set; }
        public string PrintTitle { get; set; }
        public string PrintMobile { get; set; }
        public string PrintFootnote { get; set; }
        public string OnlineUserKey { get; set; }
        public string TerminalID { get; set; }
        public string SignKey { get; set; }
        public string EditionNo { get; set; }
        /// <summary>
        /// ExpiryDate is a string like CreateTime, so comparing it with a date needs parsing first.
        /// </summary>
        public string ExpiryDate { get; set; }
        public string ShopImage { get; set; }
        public string LogoImage { get; set; }
        public string CodeImage { get; set; }
        public int TicketSize { get; set; }
        public string EventSign { get; set; }
        public int TicketCount { get; set; }
        public string PlatformCardNum { get; set; }
        public string BookingSetting { get; set; }
        /// <summary>
        /// 美上Stroe门店编码，对应的是CodeNo
        /// </summary>
        public string MiShangStoreCode { get; set; }
        /// <summary>
        /// 是否开启盘点打印水单 0未开启/1已开启
        /// </summary>
        public byte IsCountCashierPrint { get; set; }
        /// <summary>
        /// 是否开启定次卡充值打印水单 0未开启/1已开启
        /// </summary>
        public byte IsFixedCashierPrint { get; set; }
    }
}
