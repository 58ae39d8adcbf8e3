namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 订单账户变动临时表
    /// </summary>
    public  class OrderTempAccountLog
    {
        /// <summary>
        /// 订单账户变动临时表ID
        /// </summary>        
        public string Id { get; set; }

        /// <summary>
        /// 订单编号
        /// </summary>        
        public string OrderTempID { get; set; }

        /// <summary>
        /// 会员编号
        /// </summary>        
        public string MemID { get; set; }

        /// <summary>
        /// 起始数量
        /// </summary>        
        public decimal StartMoney { get; set; }

        /// <summary>
        /// 变动数量
        /// </summary>        
        public decimal ChangeMoney { get; set; }

        /// <summary>
        /// 结存数量
        /// </summary>        
        public decimal EndMoney { get; set; }

        /// <summary>
        /// 变动类型
        /// </summary>        
        public int ChangeType { get; set; }

        /// <summary>
        /// 账户类型
        /// </summary>        
        public int AccountType { get; set; }

        /// <summary>
        /// 变动备注
        /// </summary>        
        public string ChangeInfo { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>        
        public string ShopID { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>        
        public string CreateUid { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>        
        public long CreateTime { get; set; }

        /// <summary>
        /// 企业ID
        /// </summary>        
        public int CompID { get; set; }

    }
}
