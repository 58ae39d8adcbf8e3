using System.ComponentModel.DataAnnotations;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Queue category defined by a party-size range. For example PeopleMin 1 and PeopleMax 4 takes
    /// parties of 1 to 4; nothing here stops two ranges from overlapping.
    /// </summary>
    public class ChowlineClassifyDto
    {
        /// <summary>
        /// Category ID.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 分类名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 最小人数
        /// </summary>
        public int PeopleMin { get; set; }
        /// <summary>
        /// 最大人数
        /// </summary>
        public int PeopleMax { get; set; }
        /// <summary>
        /// 预计等候时间
        /// </summary>
        public int WaitTime { get; set; }
        /// <summary>
        /// 标签
        /// </summary>
        public string Tag { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }
    }
}
