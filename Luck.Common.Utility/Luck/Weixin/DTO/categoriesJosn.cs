/*
 * One category set on a mini program: the first- and second-level ids with their names, and the
 * audit_status and audit_reason of its review.
 */
namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 小程序已设置的一个类目
    /// </summary>
    public class categoriesJosn
    {
        public int first { get; set; }
        public string first_name { get; set; }
        public int second { get; set; }
        public string second_name { get; set; }
        public int audit_status { get; set; }
        public string audit_reason { get; set; }
    }
}
