namespace Luck.Server.DTO
{
    /// <summary>
    /// 成功案例
    /// </summary>
    public class SuccessStoryDto
    {
        public int Id { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 封面
        /// </summary>
        public string Covers { get; set; }

        /// <summary>
        /// 浏览量
        /// </summary>
        public int Views { get; set; }
        /// <summary>
        /// Author is a plain string; SuccessStoryInfoDto extends this type with Content and
        /// ClassID.
        /// </summary>
        public string Author { get; set; }
    }
}
