namespace Luck.Server.Domain.Entities.BraneTia
{
    #region using


    #endregion
    /// <summary>
    /// 会员购物明细表
    /// </summary>
    public class BraneTia_OrderDetail : BraneTiaEntityBase
    {
        #region 公共属性
        /// <summary>
        /// 单据编号
        /// </summary>
        public string OrderCode { get; set; }

        /// <summary>
        /// 商品类型0:标准;1:计次
        /// </summary>
        public byte GoodsType { get; set; }

        /// <summary>
        /// 批次号
        /// </summary>
        public string BatchCode { get; set; }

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
        /// 成交价
        /// </summary>
        public decimal PurchasePrice { get; set; }

        /// <summary>
        /// 最低折扣价
        /// </summary>
        public decimal DiscountPrice { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public long StartTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public long EndTime { get; set; }

        /// <summary>
        /// 价格单位0:按元计;1:按份计
        /// </summary>
        public byte PriceUnit { get; set; }

        /// <summary>
        /// 申请数量
        /// </summary>
        public int PriceNum { get; set; }

        /// <summary>
        /// 购买数量
        /// </summary>
        public decimal Number { get; set; }

        /// <summary>
        /// 可退数量
        /// </summary>
        public decimal RefundableQty { get; set; }

        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 是否参与积分
        /// </summary> 
        public byte IsPoint { get; set; }

        /// <summary>
        /// 积分计算方式
        /// </summary>
        public decimal PointPercent { get; set; }

        /// <summary>
        /// 可获得积分数量
        /// </summary>
        public decimal Point { get; set; }

        /// <summary>
        /// 利润
        /// </summary>
        public decimal Profit { get; set; }
        #endregion

        #region 关联字段
        /// <summary>
        /// 公司ID
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 主账户编号
        /// </summary>
        public string MasterID { get; set; }

        /// <summary>
        /// 导购员
        /// </summary>
        public string Staff { get; set; }

        /// <summary>
        /// 串码
        /// </summary>
        public string VerificationCode { get; set; }

        /// <summary>
        /// 是否核销(0：未核销；1：已核销）
        /// </summary>
        public byte IsVerification { get; set; }

        /// <summary>
        /// 核销时间
        /// </summary>
        public long VerificationTime { get; set; }

        /// <summary>
        /// 判断是否程独立单据(0:不是，1:是)
        /// </summary>
        public byte IsResting { get; set; }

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
        /// 订单类型:0.销售，2.卖课,3.采购,4.团体计时卡续费,5.会员卡续费,6.产品核销
        /// </summary>
        public byte OrderType { get; set; }

        /// <summary>
        /// 多消耗的次数(所购买的次数减所消耗的次数)
        /// </summary>
        public decimal OverCount { get; set; }
        #endregion
    }
}
