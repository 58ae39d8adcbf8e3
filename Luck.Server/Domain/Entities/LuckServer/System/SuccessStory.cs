namespace Luck.Server.Domain.Entities.LuckServer.System
{
    /// <summary>
    /// 用户的话
    /// </summary>
    public class SuccessStoryInfo
    {
        /// <summary>
        /// 自增Id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 图片
        /// </summary>
        public string Covers { get; set; }

        /// <summary>
        /// 浏览量
        /// </summary>
        public int Views { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 作者
        /// </summary>
        public string Author { get; set; }
        /// <summary>
        /// ClassID
        /// </summary>
        public int ClassID { get; set; }
    }

    /// <summary>
    /// Category for story entries; Sort orders them.
    /// </summary>
    public class SuccessStoryClass
    {
        /// <summary>
        /// Id
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 类名
        /// </summary>
        public string ClassName { get; set; }
        /// <summary>
        /// 排序
        /// </summary>
        public int Sort { get; set; }
    }
}
