namespace Luck.Server.Domain.Entities
{
    using Luck.Common.Core;

    /// <summary>
    /// 快递公司
    /// </summary>
    public class Express : EntityBase<string>
    {
        /// <summary>
        /// 快递公司名称
        /// </summary>
        public string expName { get; set; }

        /// <summary>
        /// 简称
        /// </summary>
        public string simpleName { get; set; }

        /// <summary>
        /// 客服电话
        /// </summary>
        public string phone { get; set; }

        /// <summary>
        /// 快递公司LOGO
        /// </summary>
        public string imgUrl { get; set; }
        /// <summary>
        /// 快递公司网站
        /// </summary>
        public string url { get; set; }
        /// <summary>
        /// 备注，一些说明
        /// </summary>
        public string note { get; set; }
    }
}
