namespace Luck.Server.Domain.Entities
{
    using Luck.Common.Core;
    /// <summary>
    /// 短信模版审核记录
    /// </summary>
    public class SmsTempApply
    {
        /// <summary>
        /// 记录ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 模版ID
        /// </summary>
        public string TempKey { get; set; }

        /// <summary>
        /// 模版编号
        /// </summary>
        public int TempCode { get; set; }

        /// <summary>
        /// 模版名称
        /// </summary>
        public string TempName { get; set; }

        /// <summary>
        /// 模版内容
        /// </summary>
        public string TempContent { get; set; }

        /// <summary>
        /// 是否审核通过(0:未审核 ， 1：审核通过 ， 2：未通过) 
        /// </summary>
        public byte State { get; set; }

        /// <summary>
        /// 失败原因
        /// </summary>
        public string Reason { get; set; }

        /// <summary>
        /// 商家ID
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 商家名称
        /// </summary>
        public string CompName { get; set; }

        /// <summary>
        /// 商家号
        /// </summary>
        public string CompCode { get; set; }

        /// <summary>
        /// 提交人Uid
        /// </summary>
        public string CreateUid { get; set; }

        /// <summary>
        /// 提交时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 服务器ID
        /// </summary>
        public int UId { get; set; }
    }
}
