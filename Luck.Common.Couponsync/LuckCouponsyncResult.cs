namespace Luck.Common.Couponsync
{
    /// <summary>
    /// 同步券核销返回结果: the JSON answer of the coupon-sync service, {"status":1,"msg":"..."};
    /// status 1 is success, any other value a refusal described by msg.
    /// </summary>
    public class LuckCouponsyncResult
    {
        public int status { get; set; }
        public string msg { get; set; }
    }
}
