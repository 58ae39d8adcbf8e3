namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Which fields apply depends on TaskType and Classify; for example, ProductCode with Data goes
    /// with product edits and Member or MemIDs with CardData goes with member edits.
    /// </summary>
    public class TaskWorkFilterHandleDto
    {
        /// <summary>
        /// 任务类型：2批次操作 3批量导入 5会员批量导入
        /// </summary>
        public int TaskType { get; set; }

        /// <summary>
        /// 类型 P 商品 M 会员
        /// </summary>
        public string Classify { get; set; }

        /// <summary>
        /// 会员数据
        /// </summary>
        public SearchMemCardDto Member { get; set; }

        /// <summary>
        /// 会员数据
        /// </summary>
        public string MemIDs { get; set; }

        /// <summary>
        /// 修改的条件 单品编码
        /// </summary>
        public string ProductCode { get; set; }

        /// <summary>
        /// 修改的数据 （价格、售价）
        /// </summary>
        public TaskWorkFilter_OptDto Data { get; set; }

        /// <summary>
        /// 修改的数据 （会员卡号等）
        /// </summary>
        public TaskWorkFilter_OptCardDto CardData { get; set; }

        /// <summary>
        /// 执行文件
        /// </summary>
        public string Path { get; set; }
    }

    public class TaskWorkFilter_OptDto
    {
        public string Type { get; set; }

        /// <summary>
        /// Quanity is a string, so it must be parsed before use.
        /// </summary>
        public string Quanity { get; set; }

    }

    public class TaskWorkFilter_OptCardDto
    {
        public string Start { get; set; }

        public string End { get; set; }

        public string Pwd { get; set; }

        public int Status { get; set; }

        public string MemberLevelId { get; set; }

        /// <summary>
        /// OutNum holds a list of ints next to the Start and End string range.
        /// </summary>
        public System.Collections.Generic.List<int> OutNum { get; set; }

    }
}
