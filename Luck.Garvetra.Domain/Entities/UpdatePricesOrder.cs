namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 商品估价信息
    /// </summary>
    public class UpdatePricesOrder : GarvetraCreateEntityBase
    {
        /// <summary>
        /// 单据类型，1为商品估价 2为商品商品累加
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        ///至如UP2024210001;@@;
        /// </summary>
        public string BillCode { get; set; }


        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }

       
    }
}
