/*
 * Describes one applet record per ID. It holds the owning CompID, a decimal location, app
 * credentials, authorization flags held as ints, and the review state with its outcome fields.
 */
using Luck.Common.Core;

namespace Luck.Server.Domain.Entities
{
    public class CollectMoneyList
    {
        public int ID { get; set; }

        public int CompID { get; set; }

        /// <summary>
        /// Coordinates are decimal rather than double, so they are stored and compared exactly as
        /// given.
        /// </summary>
        public decimal longitude { get; set; }

        public decimal latitude { get; set; }

        public string CompImage { get; set; }

        public long CreateTime { get; set; }

        public string AppID { get; set; }

        public string AppSecret { get; set; }

        /// <summary>
        /// 是否自主使用
        /// </summary>
        public int IsIndependent { get; set; }

        /// <summary>
        /// 是否需要授权
        /// </summary>
        public int IsNeedAuthorize { get; set; }

        /// <summary>
        /// 是否授权
        /// </summary>
        public int IsAuthorize { get; set; }

        /// <summary>
        /// 审核状态 0 未审核 1 审核中 2 审核拒绝 3 审核通过
        /// </summary>
        public int AuditState { get; set; }

        /// <summary>
        /// AuditTime is a long like CreateTime, and nothing here fixes its unit, so both must be
        /// written the same way.
        /// </summary>
        public long AuditTime { get; set; }

        public string AppletName { get; set; } //小程序名称

        public string AppletCategory { get; set; } //小程序的经营类目

        public string AppletAuditID { get; set; } //微信提交代码审核返回的审核ID

        public string AppletAuditFailReason { get; set; } //拒绝原因

        public string AppletQRCode { get; set; }//体验版小程序的二维码
    }
}
