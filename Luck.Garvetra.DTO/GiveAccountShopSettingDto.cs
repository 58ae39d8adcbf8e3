namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 修改赠送信息dto
    /// </summary>
    public class GiveAccountShopSettingDto
    {
        /// <summary>
        /// 明细表ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        ///  赠送团队额度账户设置(0不限店铺,1默认第一开单)
        /// </summary>
        public int FirstUseAccount { set; get; }
        /// <summary>
        ///  消费送团队额度账户消费比例
        /// </summary>
        public decimal GiveAccountUseRatio { set; get; }
        /// <summary>
        /// 消费送团队额度账户临界点金额
        /// </summary>
        public decimal GiveAccountUseMoney { get; set; }
        /// <summary>
        /// 不限店铺时需要传入店铺Id
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 店铺名称
        /// </summary>
        public string ShopName { get; set; }

    }
}
