/*
 * Request shapes for gift operations: a paged list query filtered by keyword and shop, a submit
 * request that bundles delivery options, payment password and address with a list of goods lines,
 * and a cart request holding a list of strings.
 */
using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    public class MPGiftListFilterDto
    {
        public string OpenID { get; set; }
        public string AppID { get; set; }
        /// <summary>
        /// 搜索
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// 门店Id
        /// </summary>
        public string ShopId { get; set; }
        /// <summary>
        /// Page and PageSize have no defaults, so an omitted value arrives as zero.
        /// </summary>
        public int Page { get; set; }
        public int PageSize { get; set; }
    }
    public class MPGiftSubmitFilterDto
    {
        public string OpenID { get; set; }
        /// <summary>
        /// 物流方式
        /// </summary>
        public int LogisticsWay { get; set; }
        /// <summary>
        /// 支付密码
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// 收货地址ID
        /// </summary>
        public string AddressID { get; set; }
        /// <summary>
        /// 取货备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 送货开始时间
        /// </summary>
        public string DeliveryStartTime { get; set; }
        /// <summary>
        /// 送货结束时间
        /// </summary>
        public string DeliveryEndTime { get; set; }
        /// <summary>
        /// 商品列表
        /// </summary>
        public List<MPGiftSubmitItemFilterDto> Item { get; set; }
    }
    public class MPGiftSubmitItemFilterDto
    {
        public string GoodsID { get; set; }
        /// <summary>
        /// Number is decimal, so a line can carry a fractional quantity such as 1.5.
        /// </summary>
        public decimal Number { get; set; }
    }
    public class MPGiftCarFilterDto
    {
        public List<string> Item { get; set; }
    }
}
