using System.Collections.Generic;

namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 含二级菜单的一级菜单
    /// </summary>
    public class SubMenuDto : BaseMenuDto
    {
        /// <summary>
        /// sub_button starts as an empty list, so Add never meets null unless the list is replaced.
        /// </summary>
        public List<BaseMenuDto> sub_button { get; set; } = new List<BaseMenuDto>();

        public void Add(BaseMenuDto button)
        {
            sub_button.Add(button);
        }
    }
}
