/*
 * Defines a member's delivery address as stored and as submitted. The input shape drops ZipCode,
 * IsDefault and CreateTime, so a caller cannot set them through it.
 */
using System;

namespace Luck.Garvetra.DTO
{
    public class WxMallConsigneeAddressDto
    {
        public string Id { get; set; }

        public string MemID { get; set; }

        public string Consignee { get; set; }

        public string Mobile { get; set; }

        public string Province { get; set; }

        public string City { get; set; }

        public string Area { get; set; }

        public string Address { get; set; }

        public string ZipCode { get; set; }

        public int IsDefault { get; set; }

        /// <summary>
        /// CreateTime is a DateTime here, unlike the long time values used by the other shapes in
        /// this namespace.
        /// </summary>
        public DateTime CreateTime { get; set; }

        public string AreaCode { get; set; }
    }

    public class WxMallConsigneeAddressInputDto
    {
        public string Id { get; set; }

        public string MemID { get; set; }

        public string Consignee { get; set; }

        public string Mobile { get; set; }

        public string Province { get; set; }

        public string City { get; set; }

        public string Area { get; set; }

        public string Address { get; set; }

        public string AreaCode { get; set; }
    }
}
