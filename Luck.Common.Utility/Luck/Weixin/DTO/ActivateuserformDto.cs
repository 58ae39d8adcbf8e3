using System.Collections.Generic;

namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 会员卡开卡表单的一组字段（必填或选填）
    /// </summary>
    public class ActivateuserformDto
    {
        /// <summary>
        /// The snake_case property name is used as the serialized field name exactly as written.
        /// </summary>
        public List<string> common_field_id_list { get; set; }
    }
}
