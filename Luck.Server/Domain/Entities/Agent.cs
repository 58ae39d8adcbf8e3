/*
 * Plain property bag for one agent record, with no behaviour or validation. Flag-like fields such
 * as IsQuickPay, IsDisableLogin and IsDelete are typed int rather than bool, so any integer can be
 * stored and nothing here limits them to 0 or 1. The create, modify and delete stamps are long
 * values, while sibling entities such as AgentCash use DateTime, so callers must convert between
 * the two.
 */
namespace Luck.Server.Domain.Entities
{
    /// <summary>
    /// 代理商表
    /// </summary>
    public class Agent
    {

        public int Id { get; set; }
        /// <summary>
        /// Other entities in this document, such as AgentCash, AgentUser and AgentSms, refer to an
        /// agent by this Account string rather than by Id.
        /// </summary>
        public string Account { get; set; }
        public string Password { get; set; }
        public string CnName { get; set; }
        public string Tel { get; set; }
        public string Address { get; set; }
        public string Remark { get; set; }
        public string Prefix { get; set; }
        public int SmsNumber { get; set; }
        public int UserNumber { get; set; }
        public string Domain { get; set; }
        /// <summary>
        /// Price is decimal, like the PayMoney fields of the agent log entities, so money amounts
        /// avoid floating-point rounding.
        /// </summary>
        public decimal Price { get; set; }
        public int IsQuickPay { get; set; }
        public string HotLine { get; set; }
        public string CustomerQQ { get; set; }
        public string QrCode { get; set; }
        public int JYZUserNumber { get; set; }
        public int JYZDBServerID { get; set; }

        /// <summary>
        /// 机构号
        /// </summary>
        public string inst_no { get; set; }
		
		/// <summary>
		/// 秘钥
		/// </summary>
		public string encryption_key { get; set; }
        public int IsDisableLogin { get; set; }
        public int IsSeniorAgent { get; set; }
        public int IsWelrelixAgent { get; set; }
        public decimal WelrelixBalance { get; set; }
        public int WelrelixGaveNumber { get; set; }
        public string PCClientUrl { get; set; }
        public string AndroidClientUrl { get; set; }
        public string IOSClientUrl { get; set; }
        public string QrCodeClientUrl { get; set; }
        /// <summary>
        /// CreateAgent holds a string, while CreateUid below holds an int id; the two are set
        /// independently.
        /// </summary>
        public string CreateAgent { get; set; }
        public string SmsSign { get; set; }
        public int IsShowMpAD { get; set; }
        public int IsEnableOnlineRechargeSms { get; set; }
        public int IsEnableSmsAd { get; set; }
        public int SmsAdType { get; set; }
        public string SmsAdUrl { get; set; }

        /// <summary>
        /// 新版无忧套餐包使用优惠券数量
        /// </summary>
        public int WelrelixDefaultVersion { get; set; }
		public string LuckCanSystem { get; set; }
        public int IsSalePermanent { get; set; }
        public int IsSaleAnnualfee { get; set; }
        public int IsOEM { get; set; }
        public int IsDelete { get; set; }
        public int CreateUid { get; set; }
        public string CreateUser { get; set; }
        /// <summary>
        /// CreateTime, ModifyTime and DeleteTime are long, not DateTime, so an unset stamp reads as
        /// 0.
        /// </summary>
        public long CreateTime { get; set; }
        public long ModifyTime { get; set; }
        public int ModifyUid { get; set; }
        public long DeleteTime { get; set; }
        public int DeleteUid { get; set; }

        /// <summary>
        /// 新大陆机构号
        /// </summary>
        public string NewLandPayOrgNo { get; set; }
		public int MemjiujiuCompID { get; set; }
        public int LoginModel { get; set; }
        public int IsShowHomeAD { get; set; }
    }

}
