using System.Collections.Generic;

namespace Luck.Server.DTO
{
    public class CollectMoneyListInfoInputDto
    {
        /// <summary>
        /// No initializer sets this list, so it stays null when the field is absent.
        /// </summary>
        public List<string> address { get; set; }
        /// <summary>
        /// 标签
        /// </summary>
        public string tag { get; set; }
        /// <summary>
        /// 类目名称
        /// </summary>
        public string CategoryName { get; set; }
        /// <summary>
        /// 类目ID
        /// </summary>
        public string CategoryId { get; set; }
    }
}
