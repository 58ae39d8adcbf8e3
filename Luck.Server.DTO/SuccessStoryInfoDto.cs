namespace Luck.Server.DTO
{
    /// <summary>
    /// 成功案例详情
    /// </summary>
    public class SuccessStoryInfoDto : SuccessStoryDto
    {
        /// <summary>
        /// 案例内容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 字典表分类ID
        /// </summary>
        public int ClassID { get; set; }
    }
}
