/*
 * Collects a company's public-account settings and feature flags in one object. The int flags act
 * as on/off values, and the constructor starts them at 0 except IsDeleteWeChat, which starts at 1.
 */
using Luck.Common.Extensions;

namespace Luck.Garvetra.DTO
{
    public class WechartMarketingDto
    {
        public int IsAuthorize { get; set; }

        public int IsHaveMicoMall { get; set; }

        public int IsHaveWechatCard { get; set; }

        public int isHaveAppointment { get; set; }

        public int IsHaveGiftCard { get; set; }

        public int IsHaveWeChatPush { get; set; }

        public int IsDeleteWeChat { get; set; }

        public int IsHaveMemjiujiu { get; set; }

        public int IsMemjiujiuExpire { get; set; }

        public string WeChatCardUrl { get; set; }

        public int CompID { get; set; }

        public string CompName { get; set; }

        public string NickName { get; set; }

        public string PrincipalName { get; set; }

        public string Alias { get; set; }

        /// <summary>
        /// QRCode here and QrCode below are two separate properties that differ only in letter
        /// case; set and read the one the caller expects.
        /// </summary>
        public string QRCode { get; set; }

        public string VerifyType { get; set; }

        public string ServiceType { get; set; }

        public int AuthType { get; set; }

        public string MemjiujiuPassDate { get; set; }

        public string HotLine { get; set; }

        public string CustomerQQ { get; set; }

        public string QrCode { get; set; }

        public int AuthPlat { get; set; }

        public WechartMarketingDto()
        {
            IsAuthorize = 0;
            IsHaveMicoMall = 0;
            IsHaveWeChatPush = 0;
            // Every int already defaults to 0, so this is the only assignment that changes a
            // freshly built object.
            IsDeleteWeChat = 1;
            isHaveAppointment = 0;
            IsHaveGiftCard = 0;
            IsHaveMemjiujiu = 0;
            IsMemjiujiuExpire = 0;
            IsHaveWechatCard = 0;
        }
    }
}
