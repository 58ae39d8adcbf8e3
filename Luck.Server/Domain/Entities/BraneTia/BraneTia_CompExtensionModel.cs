using System;

namespace Luck.Server.Domain.Entities.BraneTia
{
    /// <summary>
    /// Grants module ModelID to a company between CreateTime and EndTime. OverdueStatus flags a
    /// grant that has passed EndTime.
    /// </summary>
    public class BraneTia_CompExtensionModel : BraneTiaEntityBase
    {
        /// <summary>
        /// 模块id
        /// </summary>
        public int ModelID { get; set; }

        /// <summary>
        /// 公司id
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 授权时间
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 逾期状态
        /// </summary>
        public int OverdueStatus { get; set; }
    }
}
