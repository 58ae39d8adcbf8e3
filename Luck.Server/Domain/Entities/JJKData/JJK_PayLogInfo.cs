using Luck.Server.Domain.Entities.BraneTia;

namespace Luck.Server.Domain.Entities.JJKData
{
    /// <summary>
    /// 会员充值记录
    /// </summary>
    public class JJK_PayLogInfo
    {
        /// <summary>
        /// 主建ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 充值单号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }
        /// <summary>
        /// 卡号
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// 卡名称
        /// </summary>
        public string CardName { get; set; }
        /// <summary>
        /// 充值金额
        /// </summary>
        public decimal PayMoney { get; set; }
        /// <summary>
        /// 实收金额
        /// </summary>
        public decimal RealMoney { get; set; }
        /// <summary>
        /// 优惠活动名称
        /// </summary>
        public string PrivilegeName { get; set; }
        /// <summary>
        /// 优惠信息
        /// </summary>
        public string PrivilegeInfo { get; set; }
        /// <summary>
        /// 现金
        /// </summary>
        public decimal PayCash { get; set; }
        /// <summary>
        /// 银联卡
        /// </summary>
        public decimal PayUnion { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreateTime { get; set; }
        /// <summary>
        /// 撤单状态
        /// </summary>
        public byte RevokeState { get; set; }
        /// <summary>
        /// 撤单职员ID
        /// </summary>
        public string RevokeMaserID { get; set; }
        /// <summary>
        /// 撤单职员名称
        /// </summary>
        public string RevokeMasterName { get; set; }
        /// <summary>
        /// 撤单时间
        /// </summary>
        public string RevokeTime { get; set; }
        /// <summary>
        /// 撤单备注
        /// </summary>
        public string RevokeRemark { get; set; }
        /// <summary>
        /// 操作职员编号
        /// </summary>
        public string MasterID { get; set; }
        /// <summary>
        /// 门店编号
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 公司编号
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// PayType and PayOtherType are free text, not enum values, so any spelling used by callers
        /// is kept as is.
        /// </summary>
        public string PayType { get; set; }
        public string PayOtherType { get; set; }
        /// <summary>
        /// PayCash, PayUnion and PayOther hold the split of one payment; for example, a top-up of
        /// 100 may be 60 cash and 40 other.
        /// </summary>
        public decimal PayOther { get; set; }
        public string FlowNo { get; set; }
        /// <summary>
        /// Sex is a byte code whose values are not defined in this class.
        /// </summary>
        public byte Sex { get; set; }
        /// <summary>
        /// The name fields are copied at write time and do not follow later renames.
        /// </summary>
        public string MasterName { get; set; }
        public string CompName { get; set; }
        public string ShopName { get; set; }
        public string Staff { get; set; }
        /// <summary>
        /// Level and LevelName are text copies of the member level at the time of the top-up.
        /// </summary>
        public string Level { get; set; }
        public string LevelName { get; set; }

    }
}
