/*
 * The reply that lists a mini program's set categories, each a categoriesJosn, along with the
 * errcode.
 */
using System.Collections.Generic;

namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 获取小程序已设置类目的返回
    /// </summary>
    public class WxOpenCategoryMsg
    {
        public int errcode { get; set; }
        public List<categoriesJosn> categories { get; set; }
    }
}
