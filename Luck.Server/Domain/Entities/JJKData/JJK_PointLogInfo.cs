/*
 * Records one change to a member's point balance as the balance before, the change and the balance
 * after, with PointType giving the reason as a byte, so only the numeric codes of its list fit
 * there. Revoke fields record an undo of the entry.
 */
namespace Luck.Server.Domain.Entities.JJKData
{
    /// <summary>
    /// 积分记录
    /// </summary>
    public class JJK_PointLogInfo
    {
        public JJK_PointLogInfo()
        {
            // decimal.Zero is also the default value, so this only makes WithdrawCash's starting
            // value explicit.
            WithdrawCash = decimal.Zero;
        }
        public string Id { get; set; }
        public string BillCode { get; set; }
        public string MemID { get; set; }
        public string CardID { get; set; }
        public string CardName { get; set; }
        /// <summary>
        /// StartPoint, ChangePoint and EndPoint are independent fields; a relation such as 100 +
        /// (-30) = 70 is kept by the code that fills them, not here.
        /// </summary>
        public decimal StartPoint { get; set; }
        public decimal ChangePoint { get; set; }
        public decimal EndPoint { get; set; }
        /// <summary>
        /// 0:消费赠送积分1：充值赠送积2:充值直送3：升级级别积分CCB：船长奖积分, BMQ：百万奖积分, JDW：金鼎王积4：提成积，5：扣费，6：加价，7：反档，8：加价赠积分，9：其它调整，10：积分转赠，11：调整积分，12：换商品领积分，21：销售退货（积分退还），22：当日交易退货（积分撤回），23：换货领取积分（换领商品可获积分），24：换货返回积分（退回商品积分减除），
        /// </summary>
        public byte PointType { get; set; }
        public string ChangeInfo { get; set; }
        /// <summary>
        /// CreateTime and RevokeTime are strings, so date comparisons need parsing first.
        /// </summary>
        public string CreateTime { get; set; }
        public byte RevokeState { get; set; }
        public string RevokeMaserID { get; set; }
        public string RevokeTime { get; set; }
        public string RevokeRemark { get; set; }
        public int CompID { get; set; }
        public string ShopID { get; set; }
        public string MasterID { get; set; }
        public string OnlineUserKey { get; set; }
        public string ShopName { get; set; }
        public decimal WithdrawCash { get; set; }
        public string CompName { get; set; }
        public string MasterName { get; set; }
        public string MShopName { get; set; }
        public string MShopID { get; set; }
        public string Avatar { get; set; }
    }
}
