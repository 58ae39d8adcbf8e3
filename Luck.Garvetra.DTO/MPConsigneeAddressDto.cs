/*
 * Holds one mini-program delivery address with every field MPConsigneeAddressInputDto takes from a
 * user, plus OpenID, CreateTime and CompID, which that input has no place for.
 */
namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 小程序收货地址
    /// </summary>
    public class MPConsigneeAddressDto
    {
        public string Id { get; set; }

        /// <summary>
        /// 收货人
        /// </summary>
        public string Name { get; set; }

        public string Mobile { get; set; }

        public string Province { get; set; }

        public string City { get; set; }

        public string Area { get; set; }

        /// <summary>
        /// 详细地址
        /// </summary>
        public string Address { get; set; }

        public string OpenID { get; set; }

        /// <summary>
        /// 是否默认地址
        /// </summary>
        public int IsDefault { get; set; }

        /// <summary>
        /// Kept as a long number rather than a DateTime.
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 地区编码
        /// </summary>
        public string AreaCode { get; set; }

        public int CompID { get; set; }
    }
}
