using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 销售-会员等级权益
    /// </summary>
    public class SaleMemberLevelPrivilegeDto : MemberLevelPrivilegeInfoOutDto
    {
        /// <summary>
        /// 等级列表
        /// </summary>
        public List<MemberLevelPrivilegeInfoOutDto> LevelList { get; set; }
    }
}
