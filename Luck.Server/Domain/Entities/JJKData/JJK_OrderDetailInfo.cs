namespace Luck.Server.Domain.Entities.JJKData
{
    /// <summary>
    /// 销售单明细
    /// </summary>	
    public class JJK_OrderDetailInfo
    {
        /// <summary>
        /// No defaults: IsResting, RevokeState and IsVerification start at 0, meaning picked up,
        /// normal and not redeemed.
        /// </summary>
        public JJK_OrderDetailInfo()
        {

        }
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 销售单据编码
        /// </summary>
        public string OrderCode { get; set; }

        /// <summary>
        /// 商品类型 1实物商品 2电子卡券 3项目
        /// </summary>
        public byte GoodsType { get; set; }

        /// <summary>
        /// 批次编码
        /// </summary>
        public string BatchCode { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        public string GoodsCode { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// 零售单价
        /// </summary>
        public decimal PurchasePrice { get; set; }

        /// <summary>
        /// 优惠单价
        /// </summary>
        public decimal DiscountPrice { get; set; }

        /// <summary>
        /// 开始使用时间
        /// </summary>
        public string StartTime { get; set; }

        /// <summary>
        /// 结束使用时间 时间到即收回项目卡
        /// </summary>
        public string EndTime { get; set; }

        /// <summary>
        /// 单位换算 0显示全部 1X除以N 2X乘以N
        /// </summary>
        public byte PriceUnit { get; set; }

        /// <summary>
        /// 单位数量换算
        /// </summary>
        public int PriceNum { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Number { get; set; }

        /// <summary>
        /// 退货剩余数量
        /// </summary>
        public decimal RefundableQty { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 积分 0不算积分 1积分
        /// </summary>
        public byte IsPoint { get; set; }

        /// <summary>
        /// 积分比例
        /// </summary>
        public decimal PointPercent { get; set; }

        /// <summary>
        /// 积分数量
        /// </summary>
        public decimal Point { get; set; }

        /// <summary>
        /// 赚度
        /// </summary>
        public decimal Profit { get; set; }

        /// <summary>
        /// 商家ID
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 操作员
        /// </summary>
        public string MasterID { get; set; }

        /// <summary>
        /// 美容师
        /// </summary>
        public string Staff { get; set; }

        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }

        /// <summary>
        /// 会员编码
        /// </summary>
        public string CardID { get; set; }

        /// <summary>
        /// 会员姓名
        /// </summary>
        public string CardName { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreateTime { get; set; }

        /// <summary>
        /// 类别ID
        /// </summary>
        public string GoodsClass { get; set; }

        /// <summary>
        /// 类别名称
        /// </summary>
        public string GoodsClassName { get; set; }

        /// <summary>
        /// Null when unset.
        /// </summary>
        public string OnlineUserKey { get; set; }

        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }

        /// <summary>
        /// 商家名称
        /// </summary>
        public string CompName { get; set; }

        /// <summary>
        /// 操作员名称
        /// </summary>
        public string MasterName { get; set; }

        /// <summary>
        /// 商品图片
        /// </summary>
        public string Images { get; set; }

        /// <summary>
        /// 会员级别
        /// </summary>
        public string Level { get; set; }

        /// <summary>
        /// 会员级别
        /// </summary>
        public string LevelName { get; set; }

        /// <summary>
        /// 会员头像
        /// </summary>
        public string Avatar { get; set; }

        /// <summary>
        /// 是否寄存 0已取货 1寄存中 2储值中 3预定中
        /// </summary>
        public byte IsResting { get; set; }

        /// <summary>
        /// 是否撤销 0正常  1撤销
        /// </summary>
        public byte RevokeState { get; set; }

        /// <summary>
        /// 营销ID
        /// </summary>
        public string GoodsMarketingId { get; set; }

        /// <summary>
        /// 套餐核销码
        /// </summary>
        public string VerificationCode { get; set; }

        /// <summary>
        /// 核销状态  0正常 1核销
        /// </summary>
        public byte IsVerification { get; set; }

        /// <summary>
        /// 核销时间
        /// </summary>
        public string VerificationTime { get; set; }
    }
}
