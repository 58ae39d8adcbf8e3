/*
 * Holds one delivery person as four string properties: id, name, mobile number and OpenID.
 */
namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 配送员信息
    /// </summary>
    public class MPDeliveryInfoDto
    {
        public string Id { get; set; }
        public string DeliveryName { get; set; }
        public string DeliveryMobile { get; set; }
        public string OpenID { get; set; }
    }
}
