/*
 * Profile of a customer service contact: ID, name, head image, WeChat number and QR code, nickname
 * and DingDing contact.
 */
namespace Luck.Server.DTO
{
  public  class WelrelixCustomerDto
    {
        public int id { get; set; }
        public string person { get; set; }
        public string HeadImage { get; set; }
        public string WechatNumber { get; set; }
        public string WechatQRCode { get; set; }
        public string NickName { get; set; }
        public string DingDing { get; set; }
    }
}
