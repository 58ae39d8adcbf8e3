namespace Luck.Server.Domain.Entities.BraneTia
{
    #region using


    #endregion

    /// <summary>
    /// 会员卡计次消费明细表
    /// </summary>
    public class BraneTia_PayCountList : BraneTiaEntityBase
    {
        #region 公共属性
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// 商品编号
        /// </summary>
        public string GoodsCode { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// 消费数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 公司ID
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 导购员
        /// </summary>
        public string Staff { get; set; }

        /// <summary>
        /// 计时时间
        /// </summary>
        public long PassDate { get; set; }


        /// <summary>
        /// 会员编号
        /// </summary>
        public string MemID { get; set; }

        /// <summary>
        /// 单据是否挂账
        /// </summary>
        public byte RevokeState { get; set; }

        /// <summary>
        /// 操作门店名称
        /// </summary>
        public string ShopName { get; set; }

        /// <summary>
        /// 操作人
        /// </summary>
        public string MasterName { get; set; }

        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardID { get; set; }

        /// <summary>
        /// 会员姓名
        /// </summary>
        public string CardName { get; set; }

        /// <summary>
        /// 会员等级Id
        /// </summary>
        public string LevelID { get; set; }

        /// <summary>
        /// 会员等级
        /// </summary>
        public string LevelName { get; set; }

        /// <summary>
        /// 开卡时间
        /// </summary>
        public long MemCreateTime { get; set; }

        /// <summary>
        /// 开卡门店Id
        /// </summary>
        public string MemShopID { get; set; }

        /// <summary>
        /// 开卡门店名称
        /// </summary>
        public string MemShopName { get; set; }


        /// <summary>
        /// 消费时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 门店编号
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        #endregion

        #region 关联字段
        #endregion
    }
}
