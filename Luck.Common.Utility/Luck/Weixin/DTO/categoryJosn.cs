/*
 * One category the authorized mini program may pick, given as three levels, each with a class name
 * and a numeric id.
 */
namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 授权小程序帐号可选的一个类目
    /// </summary>
    public class categoryJosn
    {
        public string first_class { get; set; }
        public string second_class { get; set; }
        public string third_class { get; set; }
        public int first_id { get; set; }
        public int second_id { get; set; }
        public int third_id { get; set; }
    }
}
