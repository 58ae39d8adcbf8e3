/*
 * Binds an applet openid to a master account, company code, shop id and numeric company id.
 */
namespace Luck.Server.Domain.Entities.VipServer.CompInfo
{
    public class restaurantAppletUserInfo
    {
        public string Id { get; set; }
        public string openid { get; set; }
        public string MasterAcc { get; set; }
        public string CompCode { get; set; }   
        public string ShopID { get; set; }
        public int CompID { get; set; }
    }
}
