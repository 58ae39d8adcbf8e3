using Luck.Common.Core;
using System;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 微信商城收货地址信息表
    /// </summary>
    public class WxMallConsigneeAddress : EntityBase<string>
    {
        /// <summary>
        /// MemID owns the address; one member can have many rows.
        /// </summary>
        public string MemID { get; set; }
        /// <summary>
        /// 收件人
        /// </summary>
        public string Consignee { get; set; }
        /// <summary>
        /// 联系方式
        /// </summary>
        public string Mobile { get; set; }
        /// <summary>
        /// 省份
        /// </summary>
        public string Province { get; set; }
        /// <summary>
        ///城市
        /// </summary>
        public string City { get; set; }
        /// <summary>
        ///区域
        /// </summary>
        public string Area { get; set; }
        /// <summary>
        ///收货地址
        /// </summary>
        public string Address { get; set; }
        /// <summary>
        /// 邮编
        /// </summary>
        public string ZipCode { get; set; }
        /// <summary>
        /// IsDefault is an int flag. Nothing here keeps a single default per member, so code that
        /// sets one default must clear the others.
        /// </summary>
        public int IsDefault { get; set; }
        /// <summary>
        /// CompID scopes the address to one account.
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// CreateTime is a DateTime, unlike the long timestamps in the other entities, so the two
        /// kinds of time field cannot be compared directly.
        /// </summary>
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// 地区ID
        /// </summary>
        public string AreaCode { get; set; }

    }
}
