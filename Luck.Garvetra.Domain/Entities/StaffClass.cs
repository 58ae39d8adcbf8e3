using System.ComponentModel.DataAnnotations;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 员工分类表
    /// </summary>	
    public class StaffClass:GarvetraEntityBase
    {
        /// <summary>
        /// 分类名称
        /// </summary>
        public string ClassName { set; get; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { set; get; }
    }
}
