namespace Luck.Server.Domain.Entities
{
    using Luck.Common.Core;
    /// <summary>
    /// 商家充值日志
    /// </summary>
    public class CompTopUpLog : EntityBase
    {
        /// <summary>
        /// 商家ID
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 商家编号
        /// </summary>
        public string CompCode { get; set; }

        /// <summary>
        /// 充值账户数
        /// </summary>
        public int UserNum { get; set; }

        /// <summary>
        /// 订单编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 原有效期
        /// </summary>
        public string OldPassDate { get; set; }

        /// <summary>
        /// 续费类型 0 年实时续 1 定时续 2 复位
        /// </summary>
        public int DateType { get; set; }

        /// <summary>
        /// 续费时长
        /// </summary>
        public int DateLength { get; set; }

        /// <summary>
        /// 新有效期
        /// </summary>
        public string NewPassDate { get; set; }

        /// <summary>
        /// 充值支付账号
        /// </summary>
        public string PayAccount { get; set; }

        /// <summary>
        /// 实际支付金额
        /// </summary>
        public decimal PayMoney { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public byte Status { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
    }
}
