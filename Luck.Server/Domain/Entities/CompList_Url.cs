namespace Luck.Server.Domain.Entities
{
    /// <summary>
    /// 商家自定义路由
    /// </summary>
    public class CompList_Url
    {

        /// <summary>
        /// ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Title
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// CompID
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// Url
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// InnerUrl
        /// </summary>
        public string InnerUrl { get; set; }

        /// <summary>
        /// Remark
        /// </summary>
        public string Remark { get; set; }
    }
}
