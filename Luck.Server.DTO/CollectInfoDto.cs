/*
 * Holds a WeChat credential pair with an identity-mode flag; the integer flag is not
 * range-checked, so other values pass through.
 */
namespace Luck.Server.DTO
{
    public class CollectInfoDto
    {
        //微信公众平台的AppID
        public string AppID { get; set; }
        //微信公众平台的AppSecret
        public string AppSecret { get; set; }
        //独立身份:1是独立身份，0是统一身份
        public int IsIndependent { get; set; }
    }
}
