/*
 * Sets State of one push template, matched by Id and the caller's CompID, then clears the cached
 * template list and logs the call with its outcome; EnableWxTempMsgNew forwards to it unchanged.
 */
using Luck.Garvetra.Core;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Switching one template message of the company on or off (the EnableWxTempMsg actions).
    /// </summary>
    public partial class WxPushMsgTemplateService
    {
        /// <summary>
        /// 启用或停用公司的一条模板消息
        /// </summary>
        public ToResultJson EnableWxTempMsg(string id, int state)
        {
            var res = new ToResultJson(0, "009902");
            // Status becomes 1 only when a row changed, so an unknown Id or one belonging to
            // another company keeps 0 and the 009902 failure code.
            res.status = _GarvetraWriteDapperHelper.Instance.Update("update wx_push_msg_template set State=@State where Id=@Id and CompID=@CompID", new { State = state, Id = id, CompID = _WorkContext.CompID }) > 0 ? 1 : 0;
            if (res.status == 1)
            {
                res.code = "000000";
                res.msg = I18n.T("操作成功");
            }
            RemoveCacheList();
            CreateLog(null, null, ActionsType.Edit, I18n.T("启用停用模板消息"), id + ":" + state, (byte)res.status);
            return res;
        }

        /// <summary>
        /// 启用或停用公司的一条模板消息（新版入口，同一操作）
        /// </summary>
        public ToResultJson EnableWxTempMsgNew(string id, int state)
        {
            return EnableWxTempMsg(id, state);
        }
    }
}
