using Luck.Server.Filter;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Core.ExcelExport.Config;
using Luck.Garvetra.Core.PageExcelOutput.DataSourceParame;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Push template detail with its colors and parameters.
    /// </summary>
    public class WxPushMsgTemplateOutputDto
    {

        /// <summary>
        /// Template row key.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 模板Id(与Wx_PushMsgCategory表中的ID字段绑定)
        /// </summary>
        public string TempId { get; set; }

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
        /// 回复消息
        /// </summary>
        public string ReplyMsg { get; set; }

        /// <summary>
        /// 行业
        /// </summary>
        public string Industry { get; set; }


        /// <summary>
        /// 消息顶部颜色
        /// </summary>
        public string HeadColor { get; set; }

        /// <summary>
        /// 消息内容颜色
        /// </summary>
        public string TextColor { get; set; }

        /// <summary>
        /// 状态（0=关 1=开
        /// </summary>
        public int State { get; set; }

        /// <summary>
        /// 参数(IDNameModelDto的json格式数组)
        /// </summary>
        public string Token { get; set; }


        /// <summary>
        /// 参数说明
        /// </summary>
        public string Descript { get; set; }
    }


    /// <summary>
    /// Edit input for a push template's code, notes and on/off state.
    /// </summary>
    public class WxPushMsgTemplateInputDto
    {

        /// <summary>
        /// Template row key being edited.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 模板编码
        /// </summary>
        public string TempCode { get; set; }

        /// <summary>
        /// 参数说明
        /// </summary>
        public string Descript { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public int State { get; set; }
    }
}
