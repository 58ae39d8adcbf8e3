/*
 * Holds the header of one count-card top-up bill: member and card, money and count bought, the
 * payment split across cash, bank card, points and another tender, and the undo fields. Its
 * payment and revoke fields follow those of JJK_OrderLogInfo, so code can copy values between the
 * two field by field.
 */
namespace Luck.Server.Domain.Entities.JJKData
{
    /// <summary>
    /// (记录 会员充次卡) 
    /// </summary>
    public class JJK_PayCountLogInfo
    {
        public string Id { get; set; }
        /// <summary>
        /// 充次单号
        /// </summary>
        public string BillCode { get; set; }
        public string MemID { get; set; }
        public string CardID { get; set; }
        public string CardName { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal TotalNum { get; set; }
        /// <summary>
        /// 实收金额
        /// </summary>
        public decimal PayMoney { get; set; }
        /// <summary>
        /// PayCash, PayUnion, PayPoint and PayOther are separate tenders; nothing in this class
        /// ties their sum to PayMoney.
        /// </summary>
        public decimal PayCash { get; set; }
        public decimal PayUnion { get; set; }
        public decimal PayPoint { get; set; }
        public decimal PayPointNum { get; set; }
        public decimal Profit { get; set; }
        public string Remark { get; set; }
        public string CreateTime { get; set; }
        /// <summary>
        /// RevokeState and the Revoke fields after it record the bill being undone; this class sets
        /// none of them itself.
        /// </summary>
        public byte RevokeState { get; set; }
        public string RevokeMaserID { get; set; }
        public string RevokeMasterName { get; set; }
        public string RevokeTime { get; set; }
        public string RevokeRemark { get; set; }
        public string MasterID { get; set; }
        public string ShopID { get; set; }
        public int CompID { get; set; }
        public string PayType { get; set; }
        public string PayOtherType { get; set; }
        public decimal PayOther { get; set; }
        public string FlowNo { get; set; }
        public decimal VolumeMoney { get; set; }
        public string MasterName { get; set; }
        public string CompName { get; set; }
        public string ShopName { get; set; }
        public string OnlineUserKey { get; set; }
        public string Volumeids { get; set; }
        /// <summary>
        /// isSMSSend is an int here but a byte in JJK_OrderLogInfo, so copying from this class to
        /// that one needs an explicit cast.
        /// </summary>
        public int isSMSSend { get; set; }
        public string StrOrderType { get; set; }
        /// <summary>
        /// DiscountMoney is kept apart from TotalMoney and PayMoney; nothing here derives one from
        /// the others.
        /// </summary>
        public decimal DiscountMoney { get; set; }
        public string Level { get; set; }
        public string LevelName { get; set; }

    }
}
