/*
 * Links a pay code identifier to a store by code and numeric ID and to a shop.
 */
namespace Luck.Server.DTO
{
   public class MpCompPayCodeOutputDto
    {
        public string Id { get; set; }
        public string CompCode { get; set; }
        public string ShopID { get; set; }
        public int CompID { get; set; }
    }
}
