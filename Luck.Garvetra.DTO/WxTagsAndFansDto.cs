using Luck.Server.Filter;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Core.ExcelExport.Config;
using Luck.Garvetra.Core.PageExcelOutput.DataSourceParame;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 微信粉丝 查询条件 dto
    /// </summary>
    public class WxUserFansFilterDto
    {
        /// <summary>
        /// Nickname filter.
        /// </summary>
        public string NickName { get; set; }
        /// <summary>
        /// Province filter.
        /// </summary>
        public string Province { get; set; }
        /// <summary>
        /// Null means no sex filter.
        /// </summary>
        public int? Sex { get; set; }
    }

    /// <summary>
    /// 微信粉丝 取消关注事假接收 数据传输对象
    /// </summary>
    public class WxUserFansUnSubscribeDto
    {
        /// <summary>
        /// 公众号ID
        /// </summary>
        public string OriginalAppID { get; set; }
        /// <summary>
        /// 公众号与粉丝关系的唯一key
        /// </summary>
        public string OpenID { get; set; }
    }
}
