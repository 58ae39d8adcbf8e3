namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 供应商
    /// </summary>
    public class SupplierInfo : GarvetraEntityBase
    {
        /// <summary>
        /// 供应商名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// 联系人
        /// </summary>
        public string Link { get; set; }

        /// <summary>
        /// 联系人电话
        /// </summary>
        public string Telephone { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }




    }
}
