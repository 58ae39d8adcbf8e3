/*
 * Pairs a WeChat public platform credential with the address and name of the authorizing mobile
 * program; every field is an unchecked string.
 */
namespace Luck.Server.DTO
{
   public class CollectMoneyAuthorizationInfoDto
    {
        //微信公众平台的AppID
        public string AppID { get; set; }
        //微信公众平台的AppSecret
        public string AppSecret { get; set; }
        //授权程序网址(移动端)
        public string SProgramURL { get; set; }
        //授权程序名称
        public string SProgramName { get; set; }

    }
}
