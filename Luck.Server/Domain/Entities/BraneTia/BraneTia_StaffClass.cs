/*
 * A named staff class in a company; DepthCode holds the parent reference, so classes can nest.
 */
namespace Luck.Server.Domain.Entities.BraneTia
{
    public class BraneTia_StaffClass : BraneTiaEntityBase
    {
        //父编号
        public string DepthCode { get; set; }
        //分类名
        public string ClassName { get; set; }
        //备注
        public string Remark { get; set; }
        //公司编号
        public int CompID { get; set; }

    }
}
