/*
 * The list of items for a review submission, held as untyped objects.
 */
using System.Collections.Generic;

namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 提交审核的审核项列表
    /// </summary>
    public class itemData
    {
        public List<object> item_list { get; set; }
    }
}
