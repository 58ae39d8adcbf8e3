namespace Luck.Server.Domain.Entities.BraneTia
{
    #region using


    #endregion

    /// <summary>
    /// 与会员卡兑换礼品的订单
    /// </summary>
    public sealed class BraneTia_GiftLog : BraneTiaEntityBase
    {
        #region 公共属性
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 持卡人编号
        /// </summary>
        public string MemID { get; set; }

        /// <summary>
        /// 卡号
        /// </summary>
        public string CardID { get; set; }

        /// <summary>
        /// 持卡人姓名
        /// </summary>
        public string CardName { get; set; }

        /// <summary>
        /// 兑换数量
        /// </summary>
        public decimal ExcNum { get; set; }

        /// <summary>
        /// 扣减积分
        /// </summary>
        public decimal ExcPoint { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 兑换方式(0:金额;1:积分;2:金额+积分)
        /// </summary>
        public byte ExcType { get; set; }
        #endregion

        #region 关联字段
        /// <summary>
        /// 兑换时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 交单时间
        /// </summary>
        public long TransitTime { get; set; }

        /// <summary>
        /// 是否挂单(0:正常;1:挂单)
        /// </summary>
        public byte RevokeState { get; set; }

        /// <summary>
        /// 挂单人ID
        /// </summary>
        public string RevokeMaserID { get; set; }

        /// <summary>
        /// 挂单时间
        /// </summary>
        public long RevokeTime { get; set; }

        /// <summary>
        /// 挂单备注
        /// </summary>
        public string RevokeRemark { get; set; }

        /// <summary>
        /// 公司ID
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 发卡门店
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 主账户
        /// </summary>
        public string MasterID { get; set; }

        /// <summary>
        /// 收件人
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 收件人电话
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// 收件人地址
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public string StateTxt { get; set; }

        /// <summary>
        /// 状态0:待发货;1:已发货;2:已完成
        /// </summary>
        public int State { get; set; }

        /// <summary>
        /// 操作完成后会员/团体卡卡内余额(金额)
        /// </summary>
        public decimal CurrentMoney { get; set; }

        /// <summary>
        /// 操作完成后会员/团体卡卡内余额(积分)
        /// </summary>
        public decimal CurrentPoint { get; set; }

        /// <summary>
        /// 不加载数据库字段，统一判断加载
        /// </summary>
        public BraneTia_GiftLog()
        { }

        #endregion
    }

    /// <summary>
    /// 商城订单发货收件地址
    /// </summary>
    public class WxMallDeliverConsigneeAddressDto
    {
        /// <summary>
        /// 收件人
        /// </summary>
        public string Consignee { get; set; }

        /// <summary>
        /// 收件人电话
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// 收件人地址
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// 订单编号
        /// </summary>
        public string OrderID { get; set; }
    }
}
