using System.Collections.Generic;

namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 获取授权小程序帐号可选类目的返回
    /// </summary>
    public class CategoryMsg
    {
        public int errcode { get; set; }
        /// <summary>
        /// category_list stays null when the reply carries no such key.
        /// </summary>
        public List<categoryJosn> category_list { get; set; }
    }
}
