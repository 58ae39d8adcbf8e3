using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 微信商城广告信息表
    /// </summary>
    public class WxMallAdvert : EntityBase<string>
    {
        /// <summary>
        /// 广告名称
        /// </summary>
        public string ImgName { get; set; }
        /// <summary>
        /// 广告图片
        /// </summary>
        public string ImgUrl { get; set; }
        /// <summary>
        /// Sort is an int used for display order; ties are not broken by this class.
        /// </summary>
        public int Sort { get; set; }
        /// <summary>
        /// 开关
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// CompID scopes the advert to one account.
        /// </summary>
        public int CompID { get; set; }
    }
}
