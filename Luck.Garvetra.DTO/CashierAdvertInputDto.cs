namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 广告公告输入对象
    /// </summary>
    public class CashierAdvertInputDto
    {
        /// <summary>
        /// 广告ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 广告名
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 广告类型(1.图片,2.视频)
        /// </summary>
        public int AdvertType { get; set; }
        /// <summary>
        /// 排序ID
        /// </summary>
        public int Sort { get; set; }
        /// <summary>
        /// 文件地址(多个时逗号分隔)
        /// </summary>
        public string FileUrl { get; set; }
        /// <summary>
        /// 状态(0.未开启,1.开启)
        /// </summary>
        public int State { get; set; }
    }

    /// <summary>
    /// 修改广告告开启状态
    /// </summary>
    public class CashierAdvertUpdateState
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 状态(0.未开启,1.开启)
        /// </summary>
        public int State { get; set; }
    }
}
