using Luck.Server.Filter;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Core.ExcelExport.Config;
using Luck.Garvetra.Core.PageExcelOutput.DataSourceParame;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Push template bound to a message category.
    /// </summary>
    public class WxPushMsgCategoryTemplateDto
    {
        /// <summary>
        /// Binding row key.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 模板Key(与Wx_PushMsgCategory表中的ID字段绑定)
        /// </summary>
        public string TempKey { get; set; }

        /// <summary>
        /// 模板编码
        /// </summary>
        public string TempCode { get; set; }

        /// <summary>
        /// 模板名称
        /// </summary>
        public string TempName { get; set; }

        /// <summary>
        /// 状态（0=关 1=开）
        /// </summary>
        public int State { get; set; }

        /// <summary>
        /// 绑定状态（0绑定  1未绑定）
        /// </summary>
        public int BindState { get; set; }

        /// <summary>
        /// 模板标题
        /// </summary>
        public string TempTitle { get; set; }
    }
}
