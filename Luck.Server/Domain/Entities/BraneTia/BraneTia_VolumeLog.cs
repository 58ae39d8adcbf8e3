namespace Luck.Server.Domain.Entities.BraneTia
{
    /// <summary>
    /// One row per coupon issued to a member. VolumeID points to the BraneTia_Volume definition,
    /// and StartTime and EndTime are the validity window for this one copy.
    /// </summary>
    public class BraneTia_VolumeLog : BraneTiaEntityBase
    {
        /// <summary>
        /// 优惠券自编码
        /// </summary>
        public string VolumeCode { get; set; }

        /// <summary>
        /// 优惠券ID
        /// </summary>
        public string VolumeID { get; set; }

        /// <summary>
        /// 会员编号
        /// </summary>
        public string MemID { get; set; }

        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardID { get; set; }

        /// <summary>
        /// 会员姓名
        /// </summary>
        public string CardName { get; set; }

        /// <summary>
        /// 优惠券状态
        /// </summary>
        public int State { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public long StartTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public long EndTime { get; set; }

        /// <summary>
        /// 发送时间
        /// </summary>
        public long SendTime { get; set; }

        /// <summary>
        /// 使用时间
        /// </summary>
        public long UseTime { get; set; }

        /// <summary>
        /// 关联单据号码
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// BillCode ties a used coupon to its bill. UseTime stays unset until the coupon is used.
        /// </summary>
        public int CompID { get; set; }
        public string ShopID { get; set; }
        public string MasterID { get; set; }
        /// <summary>
        /// A free-text note on this issued coupon.
        /// </summary>
        public string Remark { get; set; }
    }
}
