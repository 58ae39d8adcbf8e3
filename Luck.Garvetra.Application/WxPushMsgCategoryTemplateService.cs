/*
 * Keeps each company's WeChat category message templates in line with a cached base list of
 * template keys, lets the company page through, view and save them, and fills and sends a template
 * message to a member's OpenIDs. Template rows live in wx_push_msg_category_template, and each
 * row's custom field mapping sits in wx_category_template_custom_content, linked through
 * category_temp_id. Reads go through a Dapper helper on the read connection string. Saves go
 * through repositories on the unit of work, plus a second Dapper helper on the write connection
 * for direct delete and update statements. For AuthType 1, rows are copied from or looked up under
 * the company id returned by GetMemjiujiuCompID, and the first page request runs
 * InitSystemTemplate, so listing also resyncs the rows.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Server.Application;
using Luck.Server.DTO;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Luck.Weixin.Application;
using Luck.Weixin.DTO;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using System.Web;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Service bound to one ChainWorkContext. Most queries scope themselves by the context's
    /// CompID, AuthorizerAppID and sometimes AuthType, so one instance serves one company and one
    /// authorizer app. SQL text is built by interpolation: string values pass through
    /// EscapeSqlValue, while integer ids and states are inserted directly.
    /// </summary>
    public class WxPushMsgCategoryTemplateService : ServiceBase
    {
        /// <summary>
        /// Repository for template rows. Its Create and Update calls in InitSystemTemplate and
        /// SaveCategoryTemplateInfo are followed by a single _UnitOfWork.Commit, whose result
        /// becomes the reported status.
        /// </summary>
        private readonly IWxPushMsgCategoryTemplateRepository _wx_push_msg_category_templateRepository;
        /// <summary>
        /// Repository for custom field content. Single is used to find a company's content row by
        /// category_temp_id, compId and authorizer app, and Create and Update are followed by the
        /// same Commit as the template changes.
        /// </summary>
        private readonly IWxCategoryTemplateCustomContentRepository _wx_category_template_custom_contentRepository;
        /// <summary>
        /// Dapper helper on the write connection string. It issues the direct deletes, the batch
        /// delete and the bulk state update, none of which pass through the repositories.
        /// </summary>
        private GarvetraDapperHelper _GarvetraWriteDapperHelper;
        /// <summary>
        /// Dapper helper on the read connection string. Every Dapper select in this service uses
        /// it, including the lookups that InitSystemTemplate compares against before writing.
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperHelper;
        public WxPushMsgCategoryTemplateService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            // Both repositories take the write and read contexts of the same _UnitOfWork, which is
            // what lets one Commit call cover template rows and custom content together.
            _wx_push_msg_category_templateRepository = new WxPushMsgCategoryTemplateRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _wx_category_template_custom_contentRepository = new WxCategoryTemplateCustomContentRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // Write helper built for MySql on ConnectString. The SQL strings in this class use
            // MySql syntax and MySqlHelper escaping to match.
            _GarvetraWriteDapperHelper = new GarvetraDapperHelper(Luck.Common.Core.DatabaseType.MySql, _WorkContext.ConnectString);
            // Read helper on ReadConnectString, kept apart from the write helper so selects and
            // direct writes use different connection strings.
            _GarvetraDapperHelper = new GarvetraDapperHelper(Luck.Common.Core.DatabaseType.MySql, _WorkContext.ReadConnectString);
        }
        /// <summary>
        /// 获取公共类目消息模板通配符
        /// </summary>
        /// <returns></returns>
        public ToResultJson GetCustomCategoryTemplateFiled()
        {
            // Starts empty. On failure the method returns early, so this initial list is never
            // sent back.
            List<CategoryTemplateCustomFiled> list = new List<CategoryTemplateCustomFiled>();
            try
            {
                // The wildcard fields come straight from CategoryTemplateService. Nothing here
                // filters them; they are only wrapped as data.list in the result.
                list = new CategoryTemplateService().GetCategoryTemplateCustomFiled();
            }
            catch (Exception ex)
            {
                LoggerHelper.Error("获取公共类目消息模板通配符失败： ", ex);
                // Failure reuses code "000000", the same code as success. Callers must read the
                // status, 0 here and 1 on success, to tell the two apart.
                return new ToResultJson(0, "000000", "获取公共类目消息模板通配符失败");
            }
            return new ToResultJson(1, "000000", "获取成功", new { list = list });
        }


        /// <summary>
        /// 初始化商家消息模板
        /// </summary>
        /// <returns></returns>
        public ToResultJson InitSystemTemplate()
        {
            // Filled in either from the Commit outcome or from the catch. CreateLog at the end
            // records its status whichever path ran.
            ToResultJson result = new ToResultJson();
            try
            {
                // basenodes is the cached list of template keys every company is expected to hold.
                // It supplies key, name and sort for any row created below.
                List<BaseCategoryTemplateDto> basenodes = GetBaseCategoryTemplateAll();
                // Just the base keys, used at the end to find own rows whose key is no longer in
                // the base list.
                var tempkeys = basenodes.Select(p => p.temp_key).ToList();

                //补充缺失节点
                if (_WorkContext.AuthType == 1)
                {
                    // jjcompid is the company whose bound rows are copied. The lookup result goes
                    // through Convert.ToInt32, so a value it cannot convert throws and ends in the
                    // catch with status 0.
                    int jjcompid = Convert.ToInt32(new CompService().GetMemjiujiuCompID(_WorkContext.CompID));
                    // An agent account overrides the id looked up above only when it is set and
                    // resolves to an agent with a non-zero MemjiujiuCompID. A missing agent or a
                    // zero id keeps the earlier value.
                    if (!string.IsNullOrEmpty(_WorkContext.AgentAccount))
                    {
                        var _Agent = new CompService().GetAgentByAccount(_WorkContext.AgentAccount);
                        if (_Agent != null && _Agent.MemjiujiuCompID != 0)
                        {
                            jjcompid = _Agent.MemjiujiuCompID;
                        }
                    }
                    // Source rows are only those with bind_state=1 under jjcompid for the same
                    // authorizer app. Unbound source rows are invisible to everything below.
                    List<WxPushMsgCategoryTemplate> hyjjnodes = _GarvetraDapperHelper.Instance.Get<WxPushMsgCategoryTemplate>($@"select * from wx_push_msg_category_template where bind_state=1 and compId={jjcompid} and authorizer_appid='{EscapeSqlValue(_WorkContext.AuthorizerAppID)}'");

                    // The current company's own rows for this app, bound or not. These are the
                    // rows that get created, updated or deleted below.
                    var nodelist = _GarvetraDapperHelper.Instance.Get<WxPushMsgCategoryTemplate>($@"select * from wx_push_msg_category_template where compId={_WorkContext.CompID} and authorizer_appid='{EscapeSqlValue(_WorkContext.AuthorizerAppID)}'");
                    // Stays empty unless own rows existed before this run. A company getting its
                    // first rows therefore never has anything deleted.
                    List<string> tempkeys_del = new List<string>();
                    // With no bound source rows at all, this whole block is skipped: nothing is
                    // created, updated or deleted, yet the Commit and the log below still run and
                    // report success.
                    if (hyjjnodes.Count > 0)
                    {
                        // Existing own rows lead to a per-key reconcile over the base list.
                        // Without own rows, the else branch only creates.
                        if (nodelist.Count > 0)
                        {
                            foreach (BaseCategoryTemplateDto item in basenodes)
                            {
                                // Matching is by temp_key alone. A found row with a blank id
                                // counts as missing, so a new row with a fresh id is created next
                                // to it.
                                WxPushMsgCategoryTemplate info = nodelist.Find(p => p.temp_key == item.temp_key);
                                // The bound source row for the same key, or null when the source
                                // company has not bound this key.
                                var hyjjinfo = hyjjnodes.Find(p => p.temp_key == item.temp_key);
                                if (info == null || string.IsNullOrWhiteSpace(info.id))
                                {
                                    // A key that is absent from the bound source rows gets no own
                                    // row. An AuthType 1 company therefore holds only the keys its
                                    // source company has bound.
                                    if (hyjjinfo != null)
                                    {
                                        // The initializer writes empty defaults that the next
                                        // lines overwrite from the source row. Only id, key, name,
                                        // sort, compId, app id and auth_type come from the base
                                        // node and the context.
                                        WxPushMsgCategoryTemplate wx_push_msg_category_templateinfo = new WxPushMsgCategoryTemplate
                                        {
                                            id = IdWorker.Current.nextId(),
                                            temp_key = item.temp_key,
                                            temp_name = item.temp_name,
                                            temp_code = string.Empty,
                                            state = 0,
                                            bind_state = 0,
                                            temp_title = string.Empty,
                                            compId = _WorkContext.CompID,
                                            temp_content = string.Empty,
                                            authorizer_appid = _WorkContext.AuthorizerAppID,
                                            auth_type = _WorkContext.AuthType,
                                            jump_url = string.Empty,
                                            sort = item.sort
                                        };
                                        // The new row copies the source row's code, title,
                                        // content, jump URL, state and bind_state, so it starts as
                                        // an exact copy of the source binding.
                                        wx_push_msg_category_templateinfo.temp_code = hyjjinfo.temp_code;
                                        wx_push_msg_category_templateinfo.temp_title = hyjjinfo.temp_title;
                                        wx_push_msg_category_templateinfo.temp_content = hyjjinfo.temp_content;
                                        wx_push_msg_category_templateinfo.jump_url = hyjjinfo.jump_url;
                                        wx_push_msg_category_templateinfo.state = hyjjinfo.state;
                                        wx_push_msg_category_templateinfo.bind_state = hyjjinfo.bind_state;
                                        // The source's custom field content is looked up under the
                                        // source row id, jjcompid and the current app. A missing
                                        // content row simply means the new template row gets none.
                                        var hyjjcustominfo = _wx_category_template_custom_contentRepository.Single(p => p.category_temp_id == hyjjinfo.id && p.compId == jjcompid && p.authorizer_appid == _WorkContext.AuthorizerAppID);
                                        if (hyjjcustominfo != null)
                                        {
                                            // The copy gets a fresh id, the current company and
                                            // app, and a category_temp_id pointing at the new
                                            // template row, whose id was fixed in its initializer
                                            // above.
                                            WxCategoryTemplateCustomContent wt_category_template_custom_contentinfo = new WxCategoryTemplateCustomContent()
                                            {
                                                id = IdWorker.Current.nextId(),
                                                category_temp_id = wx_push_msg_category_templateinfo.id,
                                                compId = _WorkContext.CompID,
                                                content_json = hyjjcustominfo.content_json,
                                                authorizer_appid = _WorkContext.AuthorizerAppID,
                                                auth_type = _WorkContext.AuthType
                                            };
                                            // The content row is created before the template row
                                            // it points to. Both calls sit on the same unit of
                                            // work and are saved by the one Commit further down.
                                            _wx_category_template_custom_contentRepository.Create(wt_category_template_custom_contentinfo);
                                        }
                                        _wx_push_msg_category_templateRepository.Create(wx_push_msg_category_templateinfo);
                                    }
                                }
                                else//初始化类目消息模板存在
                                {
                                    //补充缺失节点会员绑定数据
                                    if (hyjjinfo != null)
                                    {
                                        // For an existing row with a bound source, code, title,
                                        // bind_state and content follow the source. The own
                                        // jump_url, sort and name are kept as they were.
                                        info.temp_code = hyjjinfo.temp_code;
                                        info.temp_title = hyjjinfo.temp_title;
                                        info.bind_state = hyjjinfo.bind_state;
                                        info.temp_content = hyjjinfo.temp_content;
                                        // State only ever moves down here: a source state of 0
                                        // switches the own row off, and any other source state
                                        // leaves the own state unchanged. For example, own 1 with
                                        // source 0 becomes 0, while own 0 with source 1 stays 0.
                                        if (hyjjinfo.state == 0)
                                        {
                                            info.state = 0;
                                        }
                                        // A source row with an empty code clears the own code and
                                        // bind_state, even though the source query already
                                        // required bind_state=1.
                                        if (string.IsNullOrEmpty(hyjjinfo.temp_code))
                                        {
                                            info.temp_code = "";
                                            info.bind_state = 0;
                                        }
                                        // Custom content is synced only when the source has some.
                                        // With no source content, the own content row, if any, is
                                        // left untouched.
                                        var custominfo = _wx_category_template_custom_contentRepository.Single(p => p.category_temp_id == hyjjinfo.id && p.compId == jjcompid && p.authorizer_appid == _WorkContext.AuthorizerAppID);
                                        if (custominfo != null)
                                        {
                                            // The own content row is looked up by the own template
                                            // id and the current company, so it is found
                                            // independently of the source id.
                                            var mycustominfo = _wx_category_template_custom_contentRepository.Single(p => p.category_temp_id == info.id && p.compId == _WorkContext.CompID && p.authorizer_appid == _WorkContext.AuthorizerAppID);
                                            if (mycustominfo != null)
                                            {
                                                // Overwrites the owner fields as well as
                                                // content_json, so a matched row also picks up the
                                                // current auth_type.
                                                mycustominfo.category_temp_id = info.id;
                                                mycustominfo.compId = _WorkContext.CompID;
                                                mycustominfo.content_json = custominfo.content_json;
                                                mycustominfo.authorizer_appid = _WorkContext.AuthorizerAppID;
                                                mycustominfo.auth_type = _WorkContext.AuthType;
                                                _wx_category_template_custom_contentRepository.Update(mycustominfo);
                                            }
                                            else
                                            {
                                                // No own content yet: a new row with a fresh id,
                                                // linked to the existing own template row, carries
                                                // the source JSON.
                                                WxCategoryTemplateCustomContent wx_category_template_custom_contentinfo = new WxCategoryTemplateCustomContent()
                                                {
                                                    id = IdWorker.Current.nextId(),
                                                    category_temp_id = info.id,
                                                    compId = _WorkContext.CompID,
                                                    content_json = custominfo.content_json,
                                                    authorizer_appid = _WorkContext.AuthorizerAppID,
                                                    auth_type = _WorkContext.AuthType
                                                };
                                                _wx_category_template_custom_contentRepository.Create(wx_category_template_custom_contentinfo);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        //直接覆盖数据库的数据
                                        info.state = 0;
                                        // With no bound source row for this key, the own row is
                                        // disabled and unbound. Its title, content, jump URL and
                                        // custom content stay in place.
                                        info.temp_code = "";
                                        info.bind_state = 0;
                                    }
                                    // Every existing own row that matches a base key is updated,
                                    // whether or not any field actually changed.
                                    _wx_push_msg_category_templateRepository.Update(info);
                                }
                            }
                            // All own keys are collected, and only those missing from tempkeys are
                            // deleted below. For example, own keys A, B, C against base keys A, B
                            // leave only C to delete.
                            tempkeys_del = nodelist.Select(p => p.temp_key).ToList();
                        }
                        else
                        {
                            // No own rows yet, so only base keys with a bound source row are
                            // created. Each is built the same way as a missing key in the branch
                            // above, including a copy of the source's custom content.
                            foreach (BaseCategoryTemplateDto item in basenodes)
                            {
                                // Lookup by key in the bound source rows. A null result means this
                                // base key gets no row for this company.
                                var hyjjinfo = hyjjnodes.Find(p => p.temp_key == item.temp_key);
                                if (hyjjinfo != null)
                                {
                                    // Defaults first, then the source values written just after
                                    // the initializer.
                                    WxPushMsgCategoryTemplate cmc_push_msg_category_templateinfo = new WxPushMsgCategoryTemplate
                                    {
                                        id = IdWorker.Current.nextId(),
                                        temp_key = item.temp_key,
                                        temp_name = item.temp_name,
                                        temp_code = string.Empty,
                                        state = 0,
                                        bind_state = 0,
                                        temp_title = string.Empty,
                                        compId = _WorkContext.CompID,
                                        temp_content = string.Empty,
                                        authorizer_appid = _WorkContext.AuthorizerAppID,
                                        auth_type = _WorkContext.AuthType,
                                        jump_url = string.Empty,
                                        sort = item.sort
                                    };
                                    // The copied fields match those of the missing-key branch:
                                    // code, title, content, jump URL, state and bind_state.
                                    cmc_push_msg_category_templateinfo.temp_code = hyjjinfo.temp_code;
                                    cmc_push_msg_category_templateinfo.temp_title = hyjjinfo.temp_title;
                                    cmc_push_msg_category_templateinfo.temp_content = hyjjinfo.temp_content;
                                    cmc_push_msg_category_templateinfo.jump_url = hyjjinfo.jump_url;
                                    cmc_push_msg_category_templateinfo.state = hyjjinfo.state;
                                    cmc_push_msg_category_templateinfo.bind_state = hyjjinfo.bind_state;
                                   
                                    // The source content is found by source id, jjcompid and the
                                    // current app. Its copy is linked to the new row's id, not to
                                    // the source id.
                                    var hyjjcustominfo = _wx_category_template_custom_contentRepository.Single(p => p.category_temp_id == hyjjinfo.id && p.compId == jjcompid && p.authorizer_appid == _WorkContext.AuthorizerAppID);
                                    if (hyjjcustominfo != null)
                                    {
                                        WxCategoryTemplateCustomContent wt_category_template_custom_contentinfo = new WxCategoryTemplateCustomContent()
                                        {
                                            id = IdWorker.Current.nextId(),
                                            category_temp_id = cmc_push_msg_category_templateinfo.id,
                                            compId = _WorkContext.CompID,
                                            content_json = hyjjcustominfo.content_json,
                                            authorizer_appid = _WorkContext.AuthorizerAppID,
                                            auth_type = _WorkContext.AuthType
                                        };
                                        _wx_category_template_custom_contentRepository.Create(wt_category_template_custom_contentinfo);
                                    }
                                    // Created after its content row, relying on the shared Commit
                                    // to save both.
                                    _wx_push_msg_category_templateRepository.Create(cmc_push_msg_category_templateinfo);
                                }
                            }
                        }
                        // Only reached when own rows existed before this run. Stale keys are
                        // removed with direct SQL rather than through the repositories.
                        if (tempkeys_del.Any())
                        {
                            List<string> sqls = new List<string>();
                            // Keys present among own rows but absent from the base list are stale.
                            // A key that appears twice among own rows produces its statements
                            // twice.
                            foreach (string item in tempkeys_del.Where(s => !tempkeys.Contains(s)).ToList())
                            {
                                // The template delete filters by compId and temp_key only. It
                                // removes that key's rows for every authorizer app of the company,
                                // not just the current one.
                                sqls.Add($@"delete from wx_push_msg_category_template where compId={_WorkContext.CompID} and temp_key='{EscapeSqlValue(item)}';");
                                // Find returns the first own row with this key. Its id selects the
                                // custom content that is deleted alongside.
                                var node = nodelist.Find(p => p.temp_key == item);
                                if (node != null)
                                {
                                    // The content delete is tied to the row id and compId, so
                                    // content for other rows of the same key is not matched here.
                                    sqls.Add($@"delete from wx_category_template_custom_content where compId={_WorkContext.CompID} and category_temp_id='{EscapeSqlValue(node.id)}';");
                                }

                            }
                            // Stays empty when no own key is stale, and then no SQL is sent.
                            if (sqls.Count > 0)
                            {
                                // All statements go in one Execute call on the write connection.
                                // It is issued before _UnitOfWork.Commit below and outside the
                                // repositories.
                                _GarvetraWriteDapperHelper.Instance.Execute(sqls); //批量直接删除
                            }
                        }
                    }
                }
                else
                {
                    //补充缺失节点
                    var nodelist = _GarvetraDapperHelper.Instance.Get<WxPushMsgCategoryTemplate>($@"select * from wx_push_msg_category_template where compId={_WorkContext.CompID} and authorizer_appid='{EscapeSqlValue(_WorkContext.AuthorizerAppID)}'");
                    // For AuthTypes other than 1, rows are built from the base list alone and
                    // nothing is copied from another company. Each new row is empty: blank code,
                    // title, content and jump URL, with state 0 and bind_state 0.
                    List<string> tempkeys_del = new List<string>();
                    // Own rows already exist, so only the gaps are filled. With none, the else
                    // branch creates one row per base node.
                    if (nodelist.Count > 0)
                    {
                        foreach (BaseCategoryTemplateDto item in basenodes)
                        {
                            WxPushMsgCategoryTemplate info = nodelist.Find(p => p.temp_key == item.temp_key);
                            // Only missing keys are created. Existing rows are never rewritten
                            // here, so bindings saved through SaveCategoryTemplateInfo survive
                            // repeated runs.
                            if (info == null || string.IsNullOrWhiteSpace(info.id))
                            {
                                // The name and sort come from the base node; everything the
                                // company configures later starts blank.
                                WxPushMsgCategoryTemplate wx_push_msg_category_templateinfo = new WxPushMsgCategoryTemplate
                                {
                                    id = IdWorker.Current.nextId(),
                                    temp_key = item.temp_key,
                                    temp_name = item.temp_name,
                                    temp_code = string.Empty,
                                    state = 0,
                                    bind_state = 0,
                                    temp_title = string.Empty,
                                    compId = _WorkContext.CompID,
                                    temp_content = string.Empty,
                                    authorizer_appid = _WorkContext.AuthorizerAppID,
                                    auth_type = _WorkContext.AuthType,
                                    jump_url = string.Empty,
                                    sort = item.sort
                                };
                                // Queued on the repository and saved by the Commit after both
                                // branches.
                                _wx_push_msg_category_templateRepository.Create(wx_push_msg_category_templateinfo);
                            }
                        }
                        // Own keys feed the stale-key pass below. On a first run this list stays
                        // empty and nothing is deleted.
                        tempkeys_del = nodelist.Select(p => p.temp_key).ToList();
                    }
                    else
                    {
                        // First run for this company and app: one empty row per base node, in
                        // base-list order.
                        foreach (BaseCategoryTemplateDto item in basenodes)
                        {
                            WxPushMsgCategoryTemplate cmc_push_msg_category_templateinfo = new WxPushMsgCategoryTemplate
                            {
                                id = IdWorker.Current.nextId(),
                                temp_key = item.temp_key,
                                temp_name = item.temp_name,
                                temp_code = string.Empty,
                                state = 0,
                                bind_state = 0,
                                temp_title = string.Empty,
                                compId = _WorkContext.CompID,
                                temp_content = string.Empty,
                                authorizer_appid = _WorkContext.AuthorizerAppID,
                                auth_type = _WorkContext.AuthType,
                                jump_url = string.Empty,
                                sort = item.sort
                            };
                            _wx_push_msg_category_templateRepository.Create(cmc_push_msg_category_templateinfo);
                        }
                    }

                    // Stale keys are those own keys that are missing from the cached base list, as
                    // in the AuthType 1 branch.
                    if (tempkeys_del.Any())
                    {
                        // Stale keys are deleted one statement at a time and only from
                        // wx_push_msg_category_template. Unlike the AuthType 1 pass, their custom
                        // content rows are not deleted here.
                        foreach (string item in tempkeys_del.Where(s => !tempkeys.Contains(s)).ToList())
                        {
                            // As above, the filter is compId and temp_key, with no authorizer app,
                            // so every app's row for that key goes.
                            string sql = $@"delete from wx_push_msg_category_template where compId={_WorkContext.CompID} and temp_key='{EscapeSqlValue(item)}'";
                            _GarvetraWriteDapperHelper.Instance.Delete(sql);
                        }
                    }
                }
                // Commit saves the repository creates and updates from either branch. Its boolean
                // sets status 1 or 0, which in turn picks code 000000 or 009902.
                result.status = _UnitOfWork.Commit() ? 1 : 0;
                if (result.status == 1)
                {
                    result.code = "000000";
                    result.msg = "初始化类目消息模板成功！";
                }
                else
                {
                    result.code = "009902";
                    result.msg = "初始化类目消息模板失败！";
                }

            }
            catch (Exception ex)
            {
                // Any exception in the try block gives status 0, code 009902 and the exception
                // text as msg. Nothing is rethrown, so callers such as GetCategoryTemplatePage
                // carry on.
                result.status = 0;
                result.code = "009902";
                result.msg = ex.Message;
                LoggerHelper.Error("初始化类目消息模板--提交失败:" + ex.Message, ex);
            }

            #region 记录日志

            // Logged after either outcome, with the status cast to byte. No before and after
            // objects are passed, unlike the log in SaveCategoryTemplateInfo.
            CreateLog(null, null, ActionsType.Change, I18n.T("初始化类目消息模板", "zh_CN"), "", (byte)result.status);

            #endregion
            return result;
        }
        /// <summary>
        ///操作类目消息模板服务状态是否开启
        /// </summary>
        /// <returns></returns>
        public ToResultJson EnableAllWxTempMsg(int state)
        {
            // Starts as a failure with code 009902. Only the success path below changes the code
            // and message.
            var res = new ToResultJson(0, "009902");
            // Sets state on every row of the current compId, across all authorizer apps and auth
            // types. The write goes straight through the write helper, with no Commit, and state
            // is inserted as the integer given.
            res.status = _GarvetraWriteDapperHelper.Instance.Update($@"update wx_push_msg_category_template set state={state} where compId ={_WorkContext.CompID}", null) > 1 ? 1 : 0;
            if (res.status == 1)
            {
                // Success only changes code and message; the status was already set from the
                // update count.
                res.code = "000000";
                res.msg = "操作成功";
            }
            return res;
        }
        /// <summary>
        /// 获取列表
        /// </summary>
        /// <returns></returns>
        public ToResultJson GetCategoryTemplatePage(int pageIndex, int pageSize)
        {
            // Page 1 first runs InitSystemTemplate, which syncs, commits and logs. Its result is
            // ignored, so a failed sync still returns whatever rows are stored.
            if (pageIndex == 1)
            {
                InitSystemTemplate();
            }
            // All rows for the company and app are loaded at once and paged in memory, not in SQL.
            var nodelist = _GarvetraDapperHelper.Instance.Get<WxPushMsgCategoryTemplate>($@"select * from wx_push_msg_category_template where compId={_WorkContext.CompID} and authorizer_appid='{EscapeSqlValue(_WorkContext.AuthorizerAppID)}'");
            // The total before paging, so the caller can work out the page count.
            int totalCount = nodelist.Count();
            List<WxPushMsgCategoryTemplateDto> templateData = new List<WxPushMsgCategoryTemplateDto>();
            // Rows are ordered by sort, then paged. For example, pageIndex 3 with pageSize 10
            // skips 20 rows and takes up to 10. LINQ's Skip treats a negative count as zero, so
            // pageIndex 0 returns the first page without running the sync.
            templateData = nodelist
                .OrderBy(p => p.sort)
                .Skip((pageIndex - 1) * pageSize)
                .Take(pageSize)
                .Select(p => new WxPushMsgCategoryTemplateDto
                {
                    Id = p.id,
                    State = p.state,
                    TempCode = p.temp_code,
                    TempKey = p.temp_key,
                    TempName = p.temp_name,
                    TempTitle = p.temp_title,
                    BindState = p.bind_state
                }).ToList();
            // The list carries Id, State, codes, names and BindState, but not content or jump URL;
            // GetCategoryTemplateDetail returns those.
            return new ToResultJson(1, "000000", "获取成功", new { list = templateData, totalCount = totalCount });
        }

        /// <summary>
        /// 获取基础消息列表数据
        /// </summary>
        /// <returns></returns>
        public List<BaseCategoryTemplateDto> GetBaseCategoryTemplateAll()
        {
            // Public entry to the cached base list. InitSystemTemplate uses it as the set of keys
            // each company should have.
            return GetBaseCategoryTemplateCacheList();
        }
        private List<BaseCategoryTemplateDto> GetBaseCategoryTemplateCacheList()
        {
            // Cached under the fixed key "BaseCategoryTemplateDto". The key carries no company or
            // app id, so every company reads the same list, and the factory loads it from
            // CategoryTemplateService.
            return LuckCache.CacheInstance.Get<List<BaseCategoryTemplateDto>>("BaseCategoryTemplateDto", () =>
            {
                return GetBaseCategoryTemplateList();
            });
        }

        private List<BaseCategoryTemplateDto> GetBaseCategoryTemplateList()
        {
            // Plain delegation: the list is used as CategoryTemplateService returns it, with no
            // filtering or sorting here.
            return new CategoryTemplateService().GetBaseCategoryTemplateList();
        }

        /// <summary>
        /// 获取类目消息列表
        /// </summary>
        /// <returns></returns>
        public ToResultJson GetWxCategoryTemplate()
        {
            // Stays empty when WeChat returns no templates, and the method then still reports
            // success with an empty list.
            List<CategoryTemplateContentDto> workList = new List<CategoryTemplateContentDto>();
            try
            {
                ErrorMessage errorMessage;
                // Templates are fetched for OriginalAppID. errorMessage is received but not read,
                // so a null or empty template_list simply yields an empty success.
                TemplateList templateList = TemplateMessageService.GetTemplateList(_WorkContext.OriginalAppID, out errorMessage);
                if (templateList != null && templateList.template_list != null && templateList.template_list.Any())
                {
                    // The raw WeChat list. Its items' content is rewritten in place further down.
                    var oldTemplateList = templateList.template_list;
                    var template = new CategoryTemplateContentDto();
                    //过滤掉其他行业模板
                    foreach (TemplateListInfo item in oldTemplateList.Where(s => !s.content.Contains("first.DATA") && s.title != "订阅模板消息").ToList())
                    {
                        // A fresh DTO for each template; the instance created before the loop is
                        // never added.
                        template = new CategoryTemplateContentDto();
                        template.template_id = item.template_id;
                        template.title = item.title;
                        // content keeps the raw WeChat text, because it is assigned before
                        // item.content is stripped of braces below.
                        template.content = item.content;
                        if (!string.IsNullOrWhiteSpace(item.content))
                        {
                            // Braces are removed before splitting into lines. For example,
                            // "订单号:{{character_string1.DATA}}" becomes
                            // "订单号:character_string1.DATA".
                            item.content = item.content.Replace("{", "").Replace("}", "");
                            var contenList = item.content.Split('\n').ToList();
                            // One entry for each template line that holds a colon, in line order.
                            List<TemplateContentDto> templateContentDtos = new List<TemplateContentDto>();
                            foreach (string content in contenList)
                            {
                                TemplateContentDto wxMessageTempContentDto = new TemplateContentDto();
                                // Each line is split on the ASCII colon. A line without one, such
                                // as an empty line, produces no entry.
                                string[] keys = content.Split(':').ToArray();
                                if (keys.Length > 1)
                                {
                                    // title is the text before the first colon, and key is the
                                    // text after it up to the first '.', so the example gives
                                    // title "订单号" and key "character_string1". A trailing carriage
                                    // return falls after ".DATA" and is dropped with it.
                                    wxMessageTempContentDto.title = keys[0].ToString();
                                    wxMessageTempContentDto.key=keys[1].ToString().Split('.')[0].ToString();

                                    //根据Key表示判断keyType类型
                                    if (wxMessageTempContentDto.key.Contains("character_string"))
                                    {
                                        wxMessageTempContentDto.keyType = "character_string";
                                    }
                                    else if (wxMessageTempContentDto.key.Contains("time"))
                                    {
                                        wxMessageTempContentDto.keyType = "time";
                                    }
                                    else if (wxMessageTempContentDto.key.Contains("amount"))
                                    {
                                        wxMessageTempContentDto.keyType = "amount";
                                    }
                                    else if (wxMessageTempContentDto.key.Contains("phone_number"))
                                    {
                                        wxMessageTempContentDto.keyType = "phone_number";
                                    }
                                    else if (wxMessageTempContentDto.key.Contains("car_number"))
                                    {
                                        wxMessageTempContentDto.keyType = "car_number";
                                    }
                                    else if (wxMessageTempContentDto.key.Contains("const"))
                                    {
                                        wxMessageTempContentDto.keyType = "const";
                                    }
                                    else
                                    {
                                        // The fallback for any key that none of the substring
                                        // tests above match. The tests run top to bottom and are
                                        // case-sensitive, so "time2" is typed time and "thing3" is
                                        // typed thing.
                                        wxMessageTempContentDto.keyType = "thing";
                                    }
                                    templateContentDtos.Add(wxMessageTempContentDto);
                                }

                            }
                            // Only templates with non-blank content get a field list; the others
                            // keep TemplateContentList at its default.
                            template.TemplateContentList = templateContentDtos;
                        }
                        // Templates with blank content are still listed, with only id, title and
                        // the raw content.
                        workList.Add(template);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Error("获取公共微信类目消息模板列表失败： ", ex);
                // Failure again uses code "000000", so only the status of 0 marks it.
                return new ToResultJson(0, "000000", "获取公共微信类目消息模板列表失败");
            }
            return new ToResultJson(1, "000000", "获取成功", new { list = workList });
        }
        /// <summary>
        /// 获取详情
        /// </summary>
        /// <returns></returns>
        public ToResultJson GetCategoryTemplateDetail(string id)
        {
            CategoryTemplateDetail detail = new CategoryTemplateDetail();
            try
            {
                // Looks the row up by id within the current compId. The authorizer app is not part
                // of the filter.
                WxPushMsgCategoryTemplate info = _GarvetraDapperHelper.Instance.Single<WxPushMsgCategoryTemplate>($@"select * from wx_push_msg_category_template where id='{EscapeSqlValue(id)}' and compId={_WorkContext.CompID}");
                if (info == null)
                {
                    // A missing row, or a row of another company, returns status 0 with code
                    // 000000 and a not-found message instead of an empty detail.
                    return new ToResultJson(0, "000000", "类目消息模板不存在");
                }
                detail.Id = info.id;
                detail.TempKey = info.temp_key;
                detail.TempName = info.temp_name;
                // The fields use the names SaveCategoryTemplateInfo reads back: temp_code is
                // returned as template_id, temp_title as title and temp_content as content.
                detail.template_id = info.temp_code;
                detail.title = info.temp_title;
                detail.content = info.temp_content;
                detail.JumpUrl = info.jump_url;
                detail.State = info.state;
                // Custom content is matched on compId and the row id only. With no content row the
                // list is empty.
                var customInfo = _GarvetraDapperHelper.Instance.Single<WxCategoryTemplateCustomContent>($@"select * from wx_category_template_custom_content where compId={_WorkContext.CompID} and category_temp_id='{EscapeSqlValue(info.id)}'");
                if (customInfo == null)
                {
                    detail.TemplateContentList = new List<TemplateContentDto>();
                }
                else
                {
                    // The stored JSON is parsed as a list of TemplateContentDto; JSON that cannot
                    // be parsed throws and is reported through the catch.
                    detail.TemplateContentList = JsonConvert.DeserializeObject<List<TemplateContentDto>>(customInfo.content_json);
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Error("获取类目消息模板详情失败： ", ex);
                return new ToResultJson(0, "000000", "获取类目消息模板详情失败");
            }
            // On success the detail object itself is the data, not wrapped in a list.
            return new ToResultJson(1, "000000", "获取成功", detail);
        }

        /// <summary>
        /// 保存类目消息内容
        /// </summary>
        /// <returns></returns>
        public ToResultJson SaveCategoryTemplateInfo(SaveCategoryTemplateDto inputdto)
        {
            // Set from Commit or from the catch. The not-found path returns its own result object
            // instead.
            ToResultJson result = new ToResultJson();

            try
            {
                // The row must belong to the current compId. An unknown or foreign id returns
                // status 0 without changing anything.
                WxPushMsgCategoryTemplate info = _GarvetraDapperHelper.Instance.Single<WxPushMsgCategoryTemplate>($@"select * from wx_push_msg_category_template where id='{EscapeSqlValue(inputdto.Id)}' and compId={_WorkContext.CompID}");
                if (info == null)
                {
                    return new ToResultJson(0, "000000", "类目消息模板不存在");
                }
                // Existing custom content for the row is deleted straight away through the write
                // helper, before the new content is queued and committed. Each save replaces the
                // content rather than merging it.
                _GarvetraWriteDapperHelper.Instance.Delete($@"delete from wx_category_template_custom_content where compId={_WorkContext.CompID} and category_temp_id='{EscapeSqlValue(info.id)}'");
                // A snapshot taken before any field changes. It is passed to CreateLog as the old
                // value next to the updated info.
                WxPushMsgCategoryTemplate oldwx_push_msg_category_templateinfo = info.DeepCopyByReflect();
                // temp_code, content and title are overwritten from the input as given, blank
                // values included.
                info.temp_code = inputdto.template_id;
                info.temp_content = inputdto.content;
                info.temp_title = inputdto.title;
                // The input State is stored unchanged, without a range check.
                info.state = inputdto.State;
                // A non-blank template_id marks the row as bound. A blank one leaves bind_state as
                // it was, while temp_code has already been set to the blank value.
                if (!string.IsNullOrWhiteSpace(inputdto.template_id))
                {
                    info.bind_state = 1;
                }
                if (!string.IsNullOrWhiteSpace(inputdto.JumpUrl) && !inputdto.JumpUrl.Contains("http://") && !inputdto.JumpUrl.Contains("https://"))
                {
                    inputdto.JumpUrl = "https://" + inputdto.JumpUrl;
                }
                info.jump_url = inputdto.JumpUrl;
                // A new content row with a fresh id. TemplateContentList is serialized as given,
                // and SendCategoryTemplate later decodes its entries' mateContent and key from
                // this content_json.
                WxCategoryTemplateCustomContent wx_category_template_custom_contentinfo = new WxCategoryTemplateCustomContent()
                {
                    id = IdWorker.Current.nextId(),
                    category_temp_id = info.id,
                    compId = _WorkContext.CompID,
                    content_json = Newtonsoft.Json.JsonConvert.SerializeObject(inputdto.TemplateContentList),
                    authorizer_appid = _WorkContext.AuthorizerAppID,
                    auth_type = _WorkContext.AuthType
                };
                // Update and Create go through the repositories, and the Commit below decides the
                // reported status.
                _wx_push_msg_category_templateRepository.Update(info);
                _wx_category_template_custom_contentRepository.Create(wx_category_template_custom_contentinfo);
                result.status = _UnitOfWork.Commit() ? 1 : 0;
                if (result.status == 1)
                {
                    result.code = "000000";
                    result.msg = "操作成功";
                }
                else
                {
                    // A false Commit gives status 0 and code 009902, the same code the catch uses.
                    result.code = "009902";
                    result.msg = "操作失败";
                }
                // Logged only when the try body gets this far. The not-found return and any
                // exception skip the log.
                CreateLog(oldwx_push_msg_category_templateinfo, info, ActionsType.Update, I18n.T("保存类目消息模板", "zh_CN"), "", (byte)result.status);
            }
            catch (Exception ex)
            {
                result.status = 0;
                result.code = "009902";
                result.msg = ex.Message;
                // The exception text is both logged and returned as msg, and nothing is rethrown.
                LoggerHelper.Error("保存类目消息模板--提交失败:" + ex.Message, ex);
            }
            return result;
        }

        /// <summary>
        /// 发送类目消息
        /// </summary>
        /// <param name="jumpUrl">指定跳转地址</param>
        /// <returns></returns>
        public ErrorMessage SendCategoryTemplate(SendCategoryTemplateDto obj, string OpenID, string Token_Value, string TempKey, string TempId, string jumpUrl = "")
        {
            // The incoming data, OpenID and key are written to the monitor log before any check
            // runs.
            LoggerHelper.Monitor($"发送类目消息模板传入参数：{JsonConvert.SerializeObject(obj)},openID:{OpenID},模板KEY：{TempKey}");
            //这里重新获取token 防止拼接问题
            Token_Value = _WorkContext.OriginalAppID;
            // Collects the jump target from three sources below: the caller's jumpUrl, then the
            // template's jump_url, then a built default for five keys.
            string url = string.Empty;
            // This is what the method returns. Every early refusal carries -99999 with a reason in
            // errmsg.
            ErrorMessage weChatErrorMessageResult;
            //对应增值服务为开启 不发送模板消息
            if (string.IsNullOrWhiteSpace(_WorkContext.ValueService))
            {
                // No value services at all means a refusal before ValueService is parsed as JSON.
                weChatErrorMessageResult = new ErrorMessage(-99999, "");
                weChatErrorMessageResult.errmsg = "未开通增值服务";
                return weChatErrorMessageResult;
            }

            //检测插件是否有开启权限
            if (_WorkContext.AgentTag == "welrelix" && _WorkContext.AuthType == 0)
            {
                // ValueService is parsed as a JSON list, and the first entry named "微信通知"
                // qualifies if its IsPermanent is 0 or 1 for any shop, or 2 or 3 with ShopID equal
                // to the current shop. No try covers this part, so JSON that cannot be parsed
                // throws out of the method.
                WelrelixValueServiceLog check = JsonConvert.DeserializeObject<List<WelrelixValueServiceLog>>(_WorkContext.ValueService).Find(x => x.ServiceName == "微信通知" && ((x.ShopID == _WorkContext.ShopID && (x.IsPermanent == 2 || x.IsPermanent == 3)) || x.IsPermanent == 0 || x.IsPermanent == 1));
                weChatErrorMessageResult = new ErrorMessage(-99999, "");
                if (check == null)
                {
                    weChatErrorMessageResult.errmsg = "未开通增值服务";
                    return weChatErrorMessageResult;
                }
                // Only IsPermanent 0 or 3 entries carry an expiry. PassDate is formatted as that
                // day at 23:59:59 and parsed back, so the service stays valid through its whole
                // last day.
                if (check.IsPermanent == 0 || check.IsPermanent == 3)
                {
                    if (DateTime.Parse(check.PassDate.ToDateTimeStrByLong("yyyy-MM-dd 23:59:59")) < DateTime.Now)
                    {
                        weChatErrorMessageResult.errmsg = "增值服务已过期";
                        return weChatErrorMessageResult;
                    }
                }
            }


            // A fresh -99999 result for the second round of checks. It is also what the method
            // returns, with an empty errmsg, when no matching template row is found further down.
            weChatErrorMessageResult = new ErrorMessage(-99999, "");
            // The "welrelix" check for AuthType 0 repeats the one above with the same filter, only
            // with different error texts. Any other AuthType is checked against the "会员久久" service
            // entry instead.
            if (_WorkContext.AuthType == 0)
            {
                if (_WorkContext.AgentTag == "welrelix")
                {
                    //检测插件是否有开启权限 插件过期检测
                    WelrelixValueServiceLog check = JsonConvert.DeserializeObject<List<WelrelixValueServiceLog>>(_WorkContext.ValueService).Find(x => x.ServiceName == "微信通知" && ((x.ShopID == _WorkContext.ShopID && (x.IsPermanent == 2 || x.IsPermanent == 3)) || x.IsPermanent == 0 || x.IsPermanent == 1));
                    if (check == null)
                    {
                        weChatErrorMessageResult.errmsg = "未开通微信通知增值服务";
                        return weChatErrorMessageResult;
                    }
                    if (check.IsPermanent == 0 || check.IsPermanent == 3)
                    {
                        if (DateTime.Parse(check.PassDate.ToDateTimeStrByLong("yyyy-MM-dd 23:59:59")) < DateTime.Now)
                        {
                            weChatErrorMessageResult.errmsg = "微信通知增值服务已过期";
                            return weChatErrorMessageResult;
                        }
                    }
                }

            }
            else
            {
                //检测插件是否有开启权限 插件过期检测
                WelrelixValueServiceLog check1 = JsonConvert.DeserializeObject<List<WelrelixValueServiceLog>>(_WorkContext.ValueService).Find(x => x.ServiceName == "会员久久" && ((x.ShopID == _WorkContext.ShopID && (x.IsPermanent == 2 || x.IsPermanent == 3)) || x.IsPermanent == 0 || x.IsPermanent == 1));
                // The same shop and IsPermanent filter as the welrelix checks, but for the service
                // named "会员久久". It applies to every AuthType other than 0, whatever the AgentTag.
                if (check1 == null)
                {
                    weChatErrorMessageResult.errmsg = "未开通会员久久增值服务";
                    return weChatErrorMessageResult;
                }
                if (check1.IsPermanent == 0 || check1.IsPermanent == 3)
                {
                    // Here expiry compares PassDate and now through ToShortValue, rather than
                    // through the end-of-day string used in the welrelix checks.
                    if (check1.PassDate.ToDateTimeByLong().ToShortValue() < DateTime.Now.ToShortValue())
                    {
                        weChatErrorMessageResult.errmsg = "会员久久增值服务已过期";
                        return weChatErrorMessageResult;
                    }
                }
            }

            // The company whose custom content is read later. It switches to the
            // GetMemjiujiuCompID result for AuthType 1, while the send itself still uses
            // _WorkContext.CompID.
            int CompID = _WorkContext.CompID;
            WxPushMsgCategoryTemplate info = new WxPushMsgCategoryTemplate();
            if (_WorkContext.AuthType == 1)
            {
                // Same mapping as in InitSystemTemplate, but without the agent-account override
                // used there.
                int jjcompid = Convert.ToInt32(new CompService().GetMemjiujiuCompID(_WorkContext.CompID));
                CompID = jjcompid;
                // For AuthType 1 the template comes from the source company: same app and key,
                // state=1, and temp_code equal to TempId, with no auth_type filter. A TempId that
                // differs from the stored code finds nothing, and no message is sent.
                info = _GarvetraDapperHelper.Instance.Single<WxPushMsgCategoryTemplate>($@"select * from wx_push_msg_category_template where authorizer_appid='{EscapeSqlValue(_WorkContext.AuthorizerAppID)}' and compId={jjcompid} and temp_key='{EscapeSqlValue(TempKey)}' and state=1 and temp_code='{EscapeSqlValue(TempId)}'");
                //跳转链接需要替换
                if (info != null)
                {
                    if (string.IsNullOrWhiteSpace(info.jump_url) == false)
                    {
                        // The source company id inside the stored URL is swapped for the current
                        // one: with source 100 and current 205, "WeChatCompID=100" becomes
                        // "WeChatCompID=205". Only that exact text is replaced.
                        info.jump_url = info.jump_url.Replace("WeChatCompID=" + jjcompid.ToString(), "WeChatCompID=" + _WorkContext.CompID.ToString());
                    }
                }
            }
            else
            {
                // Other AuthTypes use their own row, filtered by auth_type as well. It must
                // likewise have state=1 and carry TempId as its temp_code.
                info = _GarvetraDapperHelper.Instance.Single<WxPushMsgCategoryTemplate>($@"select * from wx_push_msg_category_template where authorizer_appid='{EscapeSqlValue(_WorkContext.AuthorizerAppID)}' and compId={_WorkContext.CompID} and temp_key='{EscapeSqlValue(TempKey)}' and state=1 and auth_type={_WorkContext.AuthType} and temp_code='{EscapeSqlValue(TempId)}'");
            }

            // A non-blank jumpUrl from the caller comes first. The template's jump_url is used
            // only when the caller gave none.
            if (!string.IsNullOrWhiteSpace(jumpUrl))
            {
                url = jumpUrl;
            }
            //优先使用模板
            if (info != null && !string.IsNullOrWhiteSpace(info.jump_url))
            {
                if (string.IsNullOrWhiteSpace(url))
                {
                    url = info.jump_url;
                }
            }
            // Last fallback for five keys: a MemCard bill-detail link built on the WeChatDomain
            // app setting, with the current CompID, TempKey and obj.Id. Membership is a substring
            // test on the comma-joined text, so "CZCGTZ" matches.
            if (string.IsNullOrWhiteSpace(url) && "JCCZTZ,CZCGTZ,JCXFTZ,SPXFTZ,KSXFTZ".Contains(TempKey))
            {
                url = $@"{Configs.AppSettingsValue("WeChatDomain")}/ThirdOAuth2/Authorize?WeChatCompID={_WorkContext.CompID.ToString()}&type=MemCard&action=MPBillDetail&tempkey={TempKey}&orderid={obj.Id}";
            }
            // With no template row, nothing is sent and the -99999 result from above is returned.
            bool btemplate = true;
            if (info == null)
            {
                btemplate = false;
            }
            // data starts as an empty array and is replaced by the filled list. A key with no case
            // below, or a row without custom content, still sends with no data items.
            var data = new Tuple<string, string, Color>[0];
            List<Tuple<string, string, Color>> list = new List<Tuple<string, string, Color>>();
            if (btemplate == true)
            {
                // The field list is read under CompID and the template id, so for AuthType 1 it is
                // the source company's field mapping.
                var custominfo = _GarvetraDapperHelper.Instance.Single<WxCategoryTemplateCustomContent>($@"select * from wx_category_template_custom_content where compId={CompID} and category_temp_id='{EscapeSqlValue(info.id)}'");
                //充值成功通知
                switch (TempKey)
                {
                    // Recharge notice: member fields plus recharge account, principal, bonus,
                    // total credited, payment info, points earned, recharge time and shop. Each
                    // case below follows the same pattern: decode the stored text, replace every
                    // placeholder found, cap the result at 20 characters, and add the entry in
                    // black.
                    case "CZCGTZ":
                        if (custominfo != null && !string.IsNullOrWhiteSpace(custominfo.content_json))
                        {

                            // The saved list holds, for each WeChat field, its key and the text
                            // with placeholders that SaveCategoryTemplateInfo stored.
                            var customtemplist = JsonConvert.DeserializeObject<List<TemplateContentDto>>(custominfo.content_json);
                            foreach (TemplateContentDto custom in customtemplist)
                            {
                                // The stored text is URL-encoded; decoding with UTF-8 restores the
                                // Chinese placeholders, and any '+' in it turns into a space.
                                custom.mateContent = HttpUtility.UrlDecode(custom.mateContent, Encoding.UTF8);
                                if (custom.mateContent.Contains("[会员姓名]"))
                                {
                                    // The Contains checks only skip work; Replace alone would give
                                    // the same text. Every occurrence of the placeholder is
                                    // replaced.
                                    custom.mateContent = custom.mateContent.Replace("[会员姓名]", obj.CardName);
                                }
                                if (custom.mateContent.Contains("[会员性别]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员性别]", obj.Sex);
                                }
                                if (custom.mateContent.Contains("[会员卡号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员卡号]", obj.CardID);
                                }
                                if (custom.mateContent.Contains("[卡片尾号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[卡片尾号]", obj.EndCardID);
                                }
                                if (custom.mateContent.Contains("[会员车牌号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员车牌号]", obj.PlateNumber);
                                }
                                if (custom.mateContent.Contains("[会员等级]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员等级]", obj.LevelName);
                                }
                                if (custom.mateContent.Contains("[会员账户余额]"))
                                {
                                    // Money gets two decimals and "元", so 12.5 becomes "12.50元".
                                    custom.mateContent = custom.mateContent.Replace("[会员账户余额]", obj.Money.ToString("f2")+"元");
                                }
                                if (custom.mateContent.Contains("[会员账户积分]"))
                                {
                                    // Points use two decimals with no unit, so 30 becomes "30.00".
                                    custom.mateContent = custom.mateContent.Replace("[会员账户积分]", obj.Point.ToString("f2"));
                                }
                                if (custom.mateContent.Contains("[充值账户]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[充值账户]", obj.AccountType);
                                }
                                if (custom.mateContent.Contains("[充值本金额度]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[充值本金额度]", obj.TotalMoney.ToString("f2") + "元");
                                }
                                if (custom.mateContent.Contains("[充值赠送额度]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[充值赠送额度]", obj.GiveMoney.ToString("f2") + "元");
                                }
                                if (custom.mateContent.Contains("[充值合计到账]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[充值合计到账]", obj.RealMoney.ToString("f2") + "元");
                                }
                                if (custom.mateContent.Contains("[支付信息]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[支付信息]", obj.PayInfo);
                                }
                                if (custom.mateContent.Contains("[获得积分]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[获得积分]", obj.GetPoint.ToString("f2"));
                                }
                                if (custom.mateContent.Contains("[充值时间]"))
                                {
                                    // CreateTime is turned into text and passed through
                                    // NumberToDate with the given pattern. The same conversion
                                    // fills every time placeholder that comes from CreateTime
                                    // below.
                                    custom.mateContent = custom.mateContent.Replace("[充值时间]", obj.CreateTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));
                                }
                                if (custom.mateContent.Contains("[门店名称]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[门店名称]", obj.ShopName);
                                }
                                // Values are capped at 20 characters: a 26-character line keeps
                                // characters 0 to 19 and loses the rest, filled-in values
                                // included.
                                if (custom.mateContent.Length>20)
                                {
                                    custom.mateContent=custom.mateContent.Substring(0, 20);
                                }
                                // unescape decodes %XX and %uXXXX sequences in the stored key. The
                                // result is the data field name sent with the text.
                                list.Add(new Tuple<string, string, Color>(Microsoft.JScript.GlobalObject.unescape(custom.key), custom.mateContent, Color.Black));

                            }

                        }
                        break;
                    // Quick consumption notice: member fields plus total, paid and discount
                    // amounts, payment info, points earned, consumption time and shop.
                    case "KSXFTZ":
                        if (custominfo != null && !string.IsNullOrWhiteSpace(custominfo.content_json))
                        {

                            var customtemplist = JsonConvert.DeserializeObject<List<TemplateContentDto>>(custominfo.content_json);
                            foreach (TemplateContentDto custom in customtemplist)
                            {
                                custom.mateContent = HttpUtility.UrlDecode(custom.mateContent, Encoding.UTF8);
                                if (custom.mateContent.Contains("[会员姓名]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员姓名]", obj.CardName);
                                }
                                if (custom.mateContent.Contains("[会员性别]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员性别]", obj.Sex);
                                }
                                if (custom.mateContent.Contains("[会员卡号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员卡号]", obj.CardID);
                                }
                                if (custom.mateContent.Contains("[卡片尾号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[卡片尾号]", obj.EndCardID);
                                }
                                if (custom.mateContent.Contains("[会员车牌号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员车牌号]", obj.PlateNumber);
                                }
                                if (custom.mateContent.Contains("[会员等级]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员等级]", obj.LevelName);
                                }
                                if (custom.mateContent.Contains("[会员账户余额]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员账户余额]", obj.Money.ToString("f2") + "元");
                                }
                                if (custom.mateContent.Contains("[会员账户积分]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员账户积分]", obj.Point.ToString("f2"));
                                }
                                if (custom.mateContent.Contains("[消费金额]"))
                                {
                                    // ConsumptionTotalMoney, ConsumptionRealMoney and
                                    // PreferentialMoney each get two decimals and "元".
                                    custom.mateContent = custom.mateContent.Replace("[消费金额]", obj.ConsumptionTotalMoney.ToString("f2") + "元");
                                }
                                if (custom.mateContent.Contains("[实付金额]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[实付金额]", obj.ConsumptionRealMoney.ToString("f2") + "元");
                                }
                                if (custom.mateContent.Contains("[优惠金额]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[优惠金额]", obj.PreferentialMoney.ToString("f2") + "元");
                                }
                                if (custom.mateContent.Contains("[支付信息]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[支付信息]", obj.PayInfo );
                                }
                                if (custom.mateContent.Contains("[获得积分]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[获得积分]", obj.GetPoint.ToString("f2"));
                                }
                                if (custom.mateContent.Contains("[消费时间]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[消费时间]", obj.CreateTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));
                                }
                                if (custom.mateContent.Contains("[门店名称]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[门店名称]", obj.ShopName);
                                }
                                if (custom.mateContent.Length > 20)
                                {
                                    custom.mateContent = custom.mateContent.Substring(0, 20);
                                }
                                list.Add(new Tuple<string, string, Color>(Microsoft.JScript.GlobalObject.unescape(custom.key), custom.mateContent, Color.Black));

                            }

                        }
                        break;
                    // Goods consumption notice: the same fields as the quick consumption notice,
                    // plus [消费商品].
                    case "SPXFTZ":
                        if (custominfo != null && !string.IsNullOrWhiteSpace(custominfo.content_json))
                        {

                            var customtemplist = JsonConvert.DeserializeObject<List<TemplateContentDto>>(custominfo.content_json);
                            foreach (TemplateContentDto custom in customtemplist)
                            {
                                custom.mateContent = HttpUtility.UrlDecode(custom.mateContent, Encoding.UTF8);
                                if (custom.mateContent.Contains("[会员姓名]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员姓名]", obj.CardName);
                                }
                                if (custom.mateContent.Contains("[会员性别]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员性别]", obj.Sex);
                                }
                                if (custom.mateContent.Contains("[会员卡号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员卡号]", obj.CardID);
                                }
                                if (custom.mateContent.Contains("[卡片尾号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[卡片尾号]", obj.EndCardID);
                                }
                                if (custom.mateContent.Contains("[会员车牌号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员车牌号]", obj.PlateNumber);
                                }
                                if (custom.mateContent.Contains("[会员等级]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员等级]", obj.LevelName);
                                }
                                if (custom.mateContent.Contains("[会员账户余额]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员账户余额]", obj.Money.ToString("f2") + "元");
                                }
                                if (custom.mateContent.Contains("[会员账户积分]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员账户积分]", obj.Point.ToString("f2"));
                                }
                                if (custom.mateContent.Contains("[消费金额]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[消费金额]", obj.ConsumptionTotalMoney.ToString("f2") + "元");
                                }
                                if (custom.mateContent.Contains("[实付金额]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[实付金额]", obj.ConsumptionRealMoney.ToString("f2") + "元");
                                }
                                if (custom.mateContent.Contains("[优惠金额]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[优惠金额]", obj.PreferentialMoney.ToString("f2") + "元");
                                }
                                if (custom.mateContent.Contains("[支付信息]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[支付信息]", obj.PayInfo );
                                }
                                if (custom.mateContent.Contains("[获得积分]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[获得积分]", obj.GetPoint.ToString("f2"));
                                }
                                if (custom.mateContent.Contains("[消费时间]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[消费时间]", obj.CreateTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));
                                }
                                if (custom.mateContent.Contains("[门店名称]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[门店名称]", obj.ShopName);
                                }
                                if (custom.mateContent.Contains("[消费商品]"))
                                {
                                    // GoodsInfos is inserted as given. A long goods text is cut by
                                    // the 20-character cap just after.
                                    custom.mateContent = custom.mateContent.Replace("[消费商品]", obj.GoodsInfos);
                                }
                                if (custom.mateContent.Length > 20)
                                {
                                    custom.mateContent = custom.mateContent.Substring(0, 20);
                                }
                                list.Add(new Tuple<string, string, Color>(Microsoft.JScript.GlobalObject.unescape(custom.key), custom.mateContent, Color.Black));

                            }

                        }
                        break;
                    // Count-based consumption notice: project, count, project with count, project
                    // validity and remaining count replace the money fields.
                    case "JCXFTZ":
                        if (custominfo != null && !string.IsNullOrWhiteSpace(custominfo.content_json))
                        {

                            var customtemplist = JsonConvert.DeserializeObject<List<TemplateContentDto>>(custominfo.content_json);
                            foreach (TemplateContentDto custom in customtemplist)
                            {
                                custom.mateContent = HttpUtility.UrlDecode(custom.mateContent, Encoding.UTF8);
                                if (custom.mateContent.Contains("[会员姓名]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员姓名]", obj.CardName);
                                }
                                if (custom.mateContent.Contains("[会员性别]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员性别]", obj.Sex);
                                }
                                if (custom.mateContent.Contains("[会员卡号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员卡号]", obj.CardID);
                                }
                                if (custom.mateContent.Contains("[卡片尾号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[卡片尾号]", obj.EndCardID);
                                }
                                if (custom.mateContent.Contains("[会员车牌号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员车牌号]", obj.PlateNumber);
                                }
                                if (custom.mateContent.Contains("[会员等级]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员等级]", obj.LevelName);
                                }
                                if (custom.mateContent.Contains("[会员账户余额]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员账户余额]", obj.Money.ToString("f2") + "元");
                                }
                                if (custom.mateContent.Contains("[会员账户积分]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员账户积分]", obj.Point.ToString("f2"));
                                }
                                if (custom.mateContent.Contains("[消费项目]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[消费项目]", obj.ConsumptionProject);
                                }
                                if (custom.mateContent.Contains("[消费次数]"))
                                {
                                    // ConsumptionCount is printed as a whole number through
                                    // Convert.ToInt32.
                                    custom.mateContent = custom.mateContent.Replace("[消费次数]",Convert.ToInt32(obj.ConsumptionCount).ToString () );
                                }
                                if (custom.mateContent.Contains("[消费项目带次数]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[消费项目带次数]", obj.ConsumptionProjectAndCount );
                                }
                                if (custom.mateContent.Contains("[项目有效期]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[项目有效期]", obj.ProjectLifespan);
                                }
                                if (custom.mateContent.Contains("[剩余次数]"))
                                {
                                    // ResidueCount is inserted as given, without the conversion
                                    // applied to ConsumptionCount.
                                    custom.mateContent = custom.mateContent.Replace("[剩余次数]", obj.ResidueCount );
                                }
                                if (custom.mateContent.Contains("[消费时间]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[消费时间]", obj.CreateTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));
                                }
                                if (custom.mateContent.Contains("[门店名称]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[门店名称]", obj.ShopName);
                                }
                                if (custom.mateContent.Length > 20)
                                {
                                    custom.mateContent = custom.mateContent.Substring(0, 20);
                                }
                                list.Add(new Tuple<string, string, Color>(Microsoft.JScript.GlobalObject.unescape(custom.key), custom.mateContent, Color.Black));

                            }

                        }
                        break;
                    // Count-based recharge notice: the consumption money fields plus recharge
                    // time, recharge project, count, project with count and project validity.
                    case "JCCZTZ":
                        if (custominfo != null && !string.IsNullOrWhiteSpace(custominfo.content_json))
                        {

                            var customtemplist = JsonConvert.DeserializeObject<List<TemplateContentDto>>(custominfo.content_json);
                            foreach (TemplateContentDto custom in customtemplist)
                            {
                                custom.mateContent = HttpUtility.UrlDecode(custom.mateContent, Encoding.UTF8);
                                if (custom.mateContent.Contains("[会员姓名]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员姓名]", obj.CardName);
                                }
                                if (custom.mateContent.Contains("[会员性别]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员性别]", obj.Sex);
                                }
                                if (custom.mateContent.Contains("[会员卡号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员卡号]", obj.CardID);
                                }
                                if (custom.mateContent.Contains("[卡片尾号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[卡片尾号]", obj.EndCardID);
                                }
                                if (custom.mateContent.Contains("[会员车牌号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员车牌号]", obj.PlateNumber);
                                }
                                if (custom.mateContent.Contains("[会员等级]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员等级]", obj.LevelName);
                                }
                                if (custom.mateContent.Contains("[会员账户余额]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员账户余额]", obj.Money.ToString("f2") + "元");
                                }
                                if (custom.mateContent.Contains("[会员账户积分]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员账户积分]", obj.Point.ToString("f2"));
                                }
                                if (custom.mateContent.Contains("[消费金额]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[消费金额]", obj.ConsumptionTotalMoney.ToString("f2") + "元");
                                }
                                if (custom.mateContent.Contains("[实付金额]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[实付金额]", obj.ConsumptionRealMoney.ToString("f2") + "元");
                                }
                                if (custom.mateContent.Contains("[优惠金额]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[优惠金额]", obj.PreferentialMoney.ToString("f2") + "元");
                                }
                                if (custom.mateContent.Contains("[支付信息]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[支付信息]", obj.PayInfo);
                                }
                                if (custom.mateContent.Contains("[获得积分]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[获得积分]", obj.GetPoint.ToString("f2"));
                                }
                                if (custom.mateContent.Contains("[充值时间]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[充值时间]", obj.CreateTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));
                                }
                                if (custom.mateContent.Contains("[门店名称]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[门店名称]", obj.ShopName);
                                }
                                if (custom.mateContent.Contains("[充值项目]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[充值项目]", obj.TopProject);
                                }
                                if (custom.mateContent.Contains("[充值次数]"))
                                {
                                    // TopCount is inserted as given, without the integer
                                    // conversion used for counts in other keys.
                                    custom.mateContent = custom.mateContent.Replace("[充值次数]", obj.TopCount);
                                }
                                if (custom.mateContent.Contains("[充值项目带次数]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[充值项目带次数]", obj.TopProjectAndCount);
                                }
                                if (custom.mateContent.Contains("[项目有效期]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[项目有效期]", obj.ProjectLifespan);
                                }
                                if (custom.mateContent.Length > 20)
                                {
                                    custom.mateContent = custom.mateContent.Substring(0, 20);
                                }
                                list.Add(new Tuple<string, string, Color>(Microsoft.JScript.GlobalObject.unescape(custom.key), custom.mateContent, Color.Black));

                            }

                        }
                        break;
                    // Card-opening notice: member fields, [开卡时间] from CreateTime, and the shop
                    // name.
                    case "HYKKTZ":
                        if (custominfo != null && !string.IsNullOrWhiteSpace(custominfo.content_json))
                        {

                            var customtemplist = JsonConvert.DeserializeObject<List<TemplateContentDto>>(custominfo.content_json);
                            foreach (TemplateContentDto custom in customtemplist)
                            {
                                custom.mateContent = HttpUtility.UrlDecode(custom.mateContent, Encoding.UTF8);
                                if (custom.mateContent.Contains("[会员姓名]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员姓名]", obj.CardName);
                                }
                                if (custom.mateContent.Contains("[会员性别]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员性别]", obj.Sex);
                                }
                                if (custom.mateContent.Contains("[会员卡号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员卡号]", obj.CardID);
                                }
                                if (custom.mateContent.Contains("[卡片尾号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[卡片尾号]", obj.EndCardID);
                                }
                                if (custom.mateContent.Contains("[会员车牌号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员车牌号]", obj.PlateNumber);
                                }
                                if (custom.mateContent.Contains("[会员等级]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员等级]", obj.LevelName);
                                }
                                if (custom.mateContent.Contains("[会员账户余额]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员账户余额]", obj.Money.ToString("f2") + "元");
                                }
                                if (custom.mateContent.Contains("[会员账户积分]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员账户积分]", obj.Point.ToString("f2"));
                                }
                                if (custom.mateContent.Contains("[开卡时间]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[开卡时间]", obj.CreateTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));
                                }
                                if (custom.mateContent.Contains("[门店名称]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[门店名称]", obj.ShopName);
                                }
                                if (custom.mateContent.Length > 20)
                                {
                                    custom.mateContent = custom.mateContent.Substring(0, 20);
                                }
                                list.Add(new Tuple<string, string, Color>(Microsoft.JScript.GlobalObject.unescape(custom.key), custom.mateContent, Color.Black));

                            }

                        }
                        break;
                    // Appointment notices: both keys share one filling of member fields, shop
                    // name, and appointment arrival time, application time and project.
                    case "YYCGTZ":
                    case "YYDQTZ":
                        if (custominfo != null && !string.IsNullOrWhiteSpace(custominfo.content_json))
                        {

                            var customtemplist = JsonConvert.DeserializeObject<List<TemplateContentDto>>(custominfo.content_json);
                            foreach (TemplateContentDto custom in customtemplist)
                            {
                                custom.mateContent = HttpUtility.UrlDecode(custom.mateContent, Encoding.UTF8);
                                if (custom.mateContent.Contains("[会员姓名]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员姓名]", obj.CardName);
                                }
                                if (custom.mateContent.Contains("[会员性别]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员性别]", obj.Sex);
                                }
                                if (custom.mateContent.Contains("[会员卡号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员卡号]", obj.CardID);
                                }
                                if (custom.mateContent.Contains("[卡片尾号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[卡片尾号]", obj.EndCardID);
                                }
                                if (custom.mateContent.Contains("[会员车牌号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员车牌号]", obj.PlateNumber);
                                }
                                if (custom.mateContent.Contains("[会员等级]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员等级]", obj.LevelName);
                                }
                                if (custom.mateContent.Contains("[会员账户余额]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员账户余额]", obj.Money.ToString("f2") + "元");
                                }
                                if (custom.mateContent.Contains("[会员账户积分]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员账户积分]", obj.Point.ToString("f2"));
                                }
                                if (custom.mateContent.Contains("[门店名称]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[门店名称]", obj.ShopName);
                                }
                                if (custom.mateContent.Contains("[预约到店时间]"))
                                {
                                    // The appointment times use their own fields instead of
                                    // CreateTime, through the same NumberToDate conversion.
                                    custom.mateContent = custom.mateContent.Replace("[预约到店时间]", obj.AppointmentArrivalTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));
                                }
                                if (custom.mateContent.Contains("[预约申请时间]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[预约申请时间]", obj.AppointmentApplicationTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));
                                }
                                if (custom.mateContent.Contains("[预约项目]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[预约项目]", obj.AppointmentProject);
                                }
                                if (custom.mateContent.Length > 20)
                                {
                                    custom.mateContent = custom.mateContent.Substring(0, 20);
                                }
                                list.Add(new Tuple<string, string, Color>(Microsoft.JScript.GlobalObject.unescape(custom.key), custom.mateContent, Color.Black));

                            }

                        }
                        break;
                    // Points-change notice: member fields plus change type, change amount, change
                    // time and shop.
                    case "HYJFBDTZ":
                        if (custominfo != null && !string.IsNullOrWhiteSpace(custominfo.content_json))
                        {

                            var customtemplist = JsonConvert.DeserializeObject<List<TemplateContentDto>>(custominfo.content_json);
                            foreach (TemplateContentDto custom in customtemplist)
                            {
                                custom.mateContent = HttpUtility.UrlDecode(custom.mateContent, Encoding.UTF8);
                                if (custom.mateContent.Contains("[会员姓名]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员姓名]", obj.CardName);
                                }
                                if (custom.mateContent.Contains("[会员性别]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员性别]", obj.Sex);
                                }
                                if (custom.mateContent.Contains("[会员卡号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员卡号]", obj.CardID);
                                }
                                if (custom.mateContent.Contains("[卡片尾号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[卡片尾号]", obj.EndCardID);
                                }
                                if (custom.mateContent.Contains("[会员车牌号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员车牌号]", obj.PlateNumber);
                                }
                                if (custom.mateContent.Contains("[会员等级]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员等级]", obj.LevelName);
                                }
                                if (custom.mateContent.Contains("[会员账户余额]"))
                                {
                                    // In this key, as in both coupon keys, the balance has two
                                    // decimals but no "元".
                                    custom.mateContent = custom.mateContent.Replace("[会员账户余额]", obj.Money.ToString("f2") );
                                }
                                if (custom.mateContent.Contains("[会员账户积分]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员账户积分]", obj.Point.ToString("f2"));
                                }
                                if (custom.mateContent.Contains("[变动类型]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[变动类型]", obj.ChangType );
                                }
                                if (custom.mateContent.Contains("[变动数量]"))
                                {
                                    // ChangeNum has two decimals and no unit, so 5 becomes "5.00".
                                    custom.mateContent = custom.mateContent.Replace("[变动数量]", obj.ChangeNum.ToString("f2") );
                                }
                                if (custom.mateContent.Contains("[变动时间]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[变动时间]", obj.CreateTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));
                                }
                                if (custom.mateContent.Contains("[门店名称]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[门店名称]", obj.ShopName);
                                }
                                if (custom.mateContent.Length > 20)
                                {
                                    custom.mateContent = custom.mateContent.Substring(0, 20);
                                }
                                list.Add(new Tuple<string, string, Color>(Microsoft.JScript.GlobalObject.unescape(custom.key), custom.mateContent, Color.Black));

                            }

                        }
                        break;
                    // Gift exchange notice: gift, gift with count, count, exchange time, shop and
                    // points spent.
                    case "HYLPDHTZ":
                        if (custominfo != null && !string.IsNullOrWhiteSpace(custominfo.content_json))
                        {

                            var customtemplist = JsonConvert.DeserializeObject<List<TemplateContentDto>>(custominfo.content_json);
                            foreach (TemplateContentDto custom in customtemplist)
                            {
                                custom.mateContent = HttpUtility.UrlDecode(custom.mateContent, Encoding.UTF8);
                                if (custom.mateContent.Contains("[会员姓名]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员姓名]", obj.CardName);
                                }
                                if (custom.mateContent.Contains("[会员性别]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员性别]", obj.Sex);
                                }
                                if (custom.mateContent.Contains("[会员卡号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员卡号]", obj.CardID);
                                }
                                if (custom.mateContent.Contains("[卡片尾号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[卡片尾号]", obj.EndCardID);
                                }
                                if (custom.mateContent.Contains("[会员车牌号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员车牌号]", obj.PlateNumber);
                                }
                                if (custom.mateContent.Contains("[会员等级]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员等级]", obj.LevelName);
                                }
                                if (custom.mateContent.Contains("[会员账户余额]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员账户余额]", obj.Money.ToString("f2") + "元");
                                }
                                if (custom.mateContent.Contains("[会员账户积分]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员账户积分]", obj.Point.ToString("f2"));
                                }
                                if (custom.mateContent.Contains("[兑换礼品]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[兑换礼品]", obj.ExchangeGift);
                                }
                                if (custom.mateContent.Contains("[兑换礼品带数量]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[兑换礼品带数量]", obj.ExchangeGiftAndCount);
                                }
                                if (custom.mateContent.Contains("[兑换数量]"))
                                {
                                    // ExchangeCount is printed as a whole number through
                                    // Convert.ToInt32.
                                    custom.mateContent = custom.mateContent.Replace("[兑换数量]", Convert.ToInt32(obj.ExchangeCount).ToString ());
                                }
                                if (custom.mateContent.Contains("[兑换时间]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[兑换时间]", obj.CreateTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));
                                }
                                if (custom.mateContent.Contains("[门店名称]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[门店名称]", obj.ShopName);
                                }
                                if (custom.mateContent.Contains("[消耗积分]"))
                                {
                                    // Points spent have two decimals and no unit.
                                    custom.mateContent = custom.mateContent.Replace("[消耗积分]", obj.ConsumptionPoint.ToString("f2"));
                                }
                                if (custom.mateContent.Length > 20)
                                {
                                    custom.mateContent = custom.mateContent.Substring(0, 20);
                                }
                                list.Add(new Tuple<string, string, Color>(Microsoft.JScript.GlobalObject.unescape(custom.key), custom.mateContent, Color.Black));

                            }

                        }
                        break;
                    // Business expiry notice: [业务参数] comes from BusinessParameter, and [到期时间] is
                    // filled from CreateTime.
                    case "HYYWDQTZ":
                        if (custominfo != null && !string.IsNullOrWhiteSpace(custominfo.content_json))
                        {

                            var customtemplist = JsonConvert.DeserializeObject<List<TemplateContentDto>>(custominfo.content_json);
                            foreach (TemplateContentDto custom in customtemplist)
                            {
                                custom.mateContent = HttpUtility.UrlDecode(custom.mateContent, Encoding.UTF8);
                                if (custom.mateContent.Contains("[会员姓名]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员姓名]", obj.CardName);
                                }
                                if (custom.mateContent.Contains("[会员性别]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员性别]", obj.Sex);
                                }
                                if (custom.mateContent.Contains("[会员卡号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员卡号]", obj.CardID);
                                }
                                if (custom.mateContent.Contains("[卡片尾号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[卡片尾号]", obj.EndCardID);
                                }
                                if (custom.mateContent.Contains("[会员车牌号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员车牌号]", obj.PlateNumber);
                                }
                                if (custom.mateContent.Contains("[会员等级]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员等级]", obj.LevelName);
                                }
                                if (custom.mateContent.Contains("[会员账户余额]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员账户余额]", obj.Money.ToString("f2") + "元");
                                }
                                if (custom.mateContent.Contains("[会员账户积分]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员账户积分]", obj.Point.ToString("f2"));
                                }
                                if (custom.mateContent.Contains("[业务参数]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[业务参数]", obj.BusinessParameter);
                                }
                                if (custom.mateContent.Contains("[到期时间]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[到期时间]", obj.CreateTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));
                                }
                                if (custom.mateContent.Contains("[门店名称]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[门店名称]", obj.ShopName);
                                }
                                if (custom.mateContent.Length > 20)
                                {
                                    custom.mateContent = custom.mateContent.Substring(0, 20);
                                }
                                list.Add(new Tuple<string, string, Color>(Microsoft.JScript.GlobalObject.unescape(custom.key), custom.mateContent, Color.Black));

                            }

                        }
                        break;
                    // Prize notice: prize name, and win time from CreateTime.
                    case "HYCJJGTZ":
                        if (custominfo != null && !string.IsNullOrWhiteSpace(custominfo.content_json))
                        {

                            var customtemplist = JsonConvert.DeserializeObject<List<TemplateContentDto>>(custominfo.content_json);
                            foreach (TemplateContentDto custom in customtemplist)
                            {
                                custom.mateContent = HttpUtility.UrlDecode(custom.mateContent, Encoding.UTF8);
                                if (custom.mateContent.Contains("[会员姓名]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员姓名]", obj.CardName);
                                }
                                if (custom.mateContent.Contains("[会员性别]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员性别]", obj.Sex);
                                }
                                if (custom.mateContent.Contains("[会员卡号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员卡号]", obj.CardID);
                                }
                                if (custom.mateContent.Contains("[卡片尾号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[卡片尾号]", obj.EndCardID);
                                }
                                if (custom.mateContent.Contains("[会员车牌号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员车牌号]", obj.PlateNumber);
                                }
                                if (custom.mateContent.Contains("[会员等级]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员等级]", obj.LevelName);
                                }
                                if (custom.mateContent.Contains("[会员账户余额]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员账户余额]", obj.Money.ToString("f2") + "元");
                                }
                                if (custom.mateContent.Contains("[会员账户积分]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员账户积分]", obj.Point.ToString("f2"));
                                }
                                if (custom.mateContent.Contains("[奖品名称]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[奖品名称]", obj.PrizeName);
                                }
                                if (custom.mateContent.Contains("[中奖时间]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[中奖时间]", obj.CreateTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));
                                }
                                if (custom.mateContent.Contains("[门店名称]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[门店名称]", obj.ShopName);
                                }
                                if (custom.mateContent.Length > 20)
                                {
                                    custom.mateContent = custom.mateContent.Substring(0, 20);
                                }
                                list.Add(new Tuple<string, string, Color>(Microsoft.JScript.GlobalObject.unescape(custom.key), custom.mateContent, Color.Black));

                            }

                        }
                        break;
                    // Coupon arrival notice: coupon name, code, content and due time, arrival time
                    // from CreateTime, and the shop name; balance and points are replaced last.
                    case "HYYHQDZTZ":
                        if (custominfo != null && !string.IsNullOrWhiteSpace(custominfo.content_json))
                        {

                            var customtemplist = JsonConvert.DeserializeObject<List<TemplateContentDto>>(custominfo.content_json);
                            foreach (TemplateContentDto custom in customtemplist)
                            {
                                custom.mateContent = HttpUtility.UrlDecode(custom.mateContent, Encoding.UTF8);
                                if (custom.mateContent.Contains("[会员姓名]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员姓名]", obj.CardName);
                                }
                                if (custom.mateContent.Contains("[会员性别]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员性别]", obj.Sex);
                                }
                                if (custom.mateContent.Contains("[会员卡号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员卡号]", obj.CardID);
                                }
                                if (custom.mateContent.Contains("[卡片尾号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[卡片尾号]", obj.EndCardID);
                                }
                                if (custom.mateContent.Contains("[会员车牌号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员车牌号]", obj.PlateNumber);
                                }
                                if (custom.mateContent.Contains("[会员等级]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员等级]", obj.LevelName);
                                }
                                if (custom.mateContent.Contains("[优惠券名称]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[优惠券名称]", obj.ConponName );
                                }
                                if (custom.mateContent.Contains("[优惠券券号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[优惠券券号]", obj.ConponCode);
                                }
                                if (custom.mateContent.Contains("[优惠券内容]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[优惠券内容]", obj.ConponContent);
                                }
                                if (custom.mateContent.Contains("[券到期时间]"))
                                {
                                    // BecomeDueTime is inserted as text unchanged, without the
                                    // NumberToDate conversion.
                                    custom.mateContent = custom.mateContent.Replace("[券到期时间]", obj.BecomeDueTime );
                                }
                                if (custom.mateContent.Contains("[到账时间]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[到账时间]", obj.CreateTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss" ));
                                }
                                
                                if (custom.mateContent.Contains("[门店名称]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[门店名称]", obj.ShopName);
                                }
                                if (custom.mateContent.Contains("[会员账户余额]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员账户余额]", obj.Money.ToString("f2"));
                                }
                                if (custom.mateContent.Contains("[会员账户积分]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员账户积分]", obj.Point.ToString("f2"));
                                }
                                if (custom.mateContent.Length > 20)
                                {
                                    custom.mateContent = custom.mateContent.Substring(0, 20);
                                }
                                list.Add(new Tuple<string, string, Color>(Microsoft.JScript.GlobalObject.unescape(custom.key), custom.mateContent, Color.Black));

                            }

                        }
                        break;
                    // Coupon expiry notice: the same fields as coupon arrival, without [到账时间].
                    case "HYYHQDQTZ":
                        if (custominfo != null && !string.IsNullOrWhiteSpace(custominfo.content_json ))
                        {

                            var customtemplist = JsonConvert.DeserializeObject<List<TemplateContentDto>>(custominfo.content_json);
                            foreach (TemplateContentDto custom in customtemplist)
                            {
                                custom.mateContent = HttpUtility.UrlDecode(custom.mateContent, Encoding.UTF8);
                                if (custom.mateContent.Contains("[会员姓名]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员姓名]", obj.CardName);
                                }
                                if (custom.mateContent.Contains("[会员性别]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员性别]", obj.Sex);
                                }
                                if (custom.mateContent.Contains("[会员卡号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员卡号]", obj.CardID);
                                }
                                if (custom.mateContent.Contains("[卡片尾号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[卡片尾号]", obj.EndCardID);
                                }
                                if (custom.mateContent.Contains("[会员车牌号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员车牌号]", obj.PlateNumber);
                                }
                                if (custom.mateContent.Contains("[会员等级]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员等级]", obj.LevelName);
                                }
                                if (custom.mateContent.Contains("[优惠券名称]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[优惠券名称]", obj.ConponName);
                                }
                                if (custom.mateContent.Contains("[优惠券券号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[优惠券券号]", obj.ConponCode );
                                }
                                if (custom.mateContent.Contains("[优惠券内容]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[优惠券内容]", obj.ConponContent);
                                }
                                if (custom.mateContent.Contains("[券到期时间]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[券到期时间]", obj.BecomeDueTime);
                                }
                                if (custom.mateContent.Contains("[门店名称]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[门店名称]", obj.ShopName);
                                }
                                if (custom.mateContent.Contains("[会员账户余额]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员账户余额]", obj.Money.ToString("f2"));
                                }
                                if (custom.mateContent.Contains("[会员账户积分]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员账户积分]", obj.Point.ToString("f2"));
                                }
                                if (custom.mateContent.Length > 20)
                                {
                                    custom.mateContent = custom.mateContent.Substring(0, 20);
                                }
                                list.Add(new Tuple<string, string, Color>(Microsoft.JScript.GlobalObject.unescape(custom.key), custom.mateContent, Color.Black));

                            }

                        }
                        break;
                    // Gift card write-off notice: card name, number, write-off code, write-off
                    // time and shop.
                    case "LPKHXTZ":
                        if (custominfo != null && !string.IsNullOrWhiteSpace(custominfo.content_json))
                        {

                            var customtemplist = JsonConvert.DeserializeObject<List<TemplateContentDto>>(custominfo.content_json);
                            foreach (TemplateContentDto custom in customtemplist)
                            {
                                custom.mateContent = HttpUtility.UrlDecode(custom.mateContent, Encoding.UTF8);
                                if (custom.mateContent.Contains("[会员姓名]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员姓名]", obj.CardName);
                                }
                                if (custom.mateContent.Contains("[会员性别]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员性别]", obj.Sex);
                                }
                                if (custom.mateContent.Contains("[会员卡号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员卡号]", obj.CardID);
                                }
                                if (custom.mateContent.Contains("[卡片尾号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[卡片尾号]", obj.EndCardID);
                                }
                                if (custom.mateContent.Contains("[会员车牌号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员车牌号]", obj.PlateNumber);
                                }
                                if (custom.mateContent.Contains("[会员等级]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员等级]", obj.LevelName);
                                }
                                if (custom.mateContent.Contains("[会员账户余额]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员账户余额]", obj.Money.ToString("f2") + "元");
                                }
                                if (custom.mateContent.Contains("[会员账户积分]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员账户积分]", obj.Point.ToString("f2"));
                                }
                                if (custom.mateContent.Contains("[礼品卡名称]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[礼品卡名称]", obj.GiftCardName);
                                }
                                if (custom.mateContent.Contains("[礼品卡编号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[礼品卡编号]", obj.GiftCardCode);
                                }
                                if (custom.mateContent.Contains("[礼品卡核销码]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[礼品卡核销码]", obj.GiftCardWriteOffCode );
                                }
                                if (custom.mateContent.Contains("[核销时间]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[核销时间]", obj.CreateTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));
                                }
                                if (custom.mateContent.Contains("[门店名称]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[门店名称]", obj.ShopName);
                                }
                                if (custom.mateContent.Length > 20)
                                {
                                    custom.mateContent = custom.mateContent.Substring(0, 20);
                                }
                                list.Add(new Tuple<string, string, Color>(Microsoft.JScript.GlobalObject.unescape(custom.key), custom.mateContent, Color.Black));

                            }

                        }
                        break;
                    // Gift card pickup notice: the same card fields, with [提货时间] from CreateTime.
                    case "LPKTHTZ":
                        if (custominfo != null && !string.IsNullOrWhiteSpace(custominfo.content_json))
                        {

                            var customtemplist = JsonConvert.DeserializeObject<List<TemplateContentDto>>(custominfo.content_json);
                            foreach (TemplateContentDto custom in customtemplist)
                            {
                                custom.mateContent = HttpUtility.UrlDecode(custom.mateContent, Encoding.UTF8);
                                if (custom.mateContent.Contains("[会员姓名]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员姓名]", obj.CardName);
                                }
                                if (custom.mateContent.Contains("[会员性别]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员性别]", obj.Sex);
                                }
                                if (custom.mateContent.Contains("[会员卡号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员卡号]", obj.CardID);
                                }
                                if (custom.mateContent.Contains("[卡片尾号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[卡片尾号]", obj.EndCardID);
                                }
                                if (custom.mateContent.Contains("[会员车牌号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员车牌号]", obj.PlateNumber);
                                }
                                if (custom.mateContent.Contains("[会员等级]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员等级]", obj.LevelName);
                                }
                                if (custom.mateContent.Contains("[会员账户余额]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员账户余额]", obj.Money.ToString("f2") + "元");
                                }
                                if (custom.mateContent.Contains("[会员账户积分]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员账户积分]", obj.Point.ToString("f2"));
                                }
                                if (custom.mateContent.Contains("[礼品卡名称]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[礼品卡名称]", obj.GiftCardName);
                                }
                                if (custom.mateContent.Contains("[礼品卡编号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[礼品卡编号]", obj.GiftCardCode);
                                }
                                if (custom.mateContent.Contains("[礼品卡核销码]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[礼品卡核销码]", obj.GiftCardWriteOffCode);
                                }
                                if (custom.mateContent.Contains("[提货时间]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[提货时间]", obj.CreateTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));
                                }
                                if (custom.mateContent.Contains("[门店名称]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[门店名称]", obj.ShopName);
                                }
                                if (custom.mateContent.Length > 20)
                                {
                                    custom.mateContent = custom.mateContent.Substring(0, 20);
                                }
                                list.Add(new Tuple<string, string, Color>(Microsoft.JScript.GlobalObject.unescape(custom.key), custom.mateContent, Color.Black));

                            }

                        }
                        break;
                    // Gift card shipping notice: the card fields plus logistics name, logistics
                    // code and ship time.
                    case "LPKFHTZ":
                        if (custominfo != null && !string.IsNullOrWhiteSpace(custominfo.content_json))
                        {

                            var customtemplist = JsonConvert.DeserializeObject<List<TemplateContentDto>>(custominfo.content_json);
                            foreach (TemplateContentDto custom in customtemplist)
                            {
                                custom.mateContent = HttpUtility.UrlDecode(custom.mateContent, Encoding.UTF8);
                                if (custom.mateContent.Contains("[会员姓名]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员姓名]", obj.CardName);
                                }
                                if (custom.mateContent.Contains("[会员性别]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员性别]", obj.Sex);
                                }
                                if (custom.mateContent.Contains("[会员卡号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员卡号]", obj.CardID);
                                }
                                if (custom.mateContent.Contains("[卡片尾号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[卡片尾号]", obj.EndCardID);
                                }
                                if (custom.mateContent.Contains("[会员车牌号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员车牌号]", obj.PlateNumber);
                                }
                                if (custom.mateContent.Contains("[会员等级]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员等级]", obj.LevelName);
                                }
                                if (custom.mateContent.Contains("[会员账户余额]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员账户余额]", obj.Money.ToString("f2") + "元");
                                }
                                if (custom.mateContent.Contains("[会员账户积分]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[会员账户积分]", obj.Point.ToString("f2"));
                                }
                                if (custom.mateContent.Contains("[礼品卡名称]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[礼品卡名称]", obj.GiftCardName);
                                }
                                if (custom.mateContent.Contains("[礼品卡编号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[礼品卡编号]", obj.GiftCardCode);
                                }
                                if (custom.mateContent.Contains("[礼品卡核销码]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[礼品卡核销码]", obj.GiftCardWriteOffCode);
                                }
                                if (custom.mateContent.Contains("[物流名称]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[物流名称]", obj.LogisticsName);
                                }
                                if (custom.mateContent.Contains("[物流编号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[物流编号]", obj.LogisticsCode);
                                }
                                if (custom.mateContent.Contains("[发货时间]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[发货时间]", obj.CreateTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));
                                }
                                if (custom.mateContent.Contains("[门店名称]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[门店名称]", obj.ShopName);
                                }
                                if (custom.mateContent.Length > 20)
                                {
                                    custom.mateContent = custom.mateContent.Substring(0, 20);
                                }
                                list.Add(new Tuple<string, string, Color>(Microsoft.JScript.GlobalObject.unescape(custom.key), custom.mateContent, Color.Black));

                            }

                        }
                        break;
                    // Queue reminder: none of the member placeholders apply, and the shop
                    // placeholder here is "[门店]", not "[门店名称]".
                    case "PDTX":
                        if (custominfo != null && !string.IsNullOrWhiteSpace(custominfo.content_json))
                        {

                            var customtemplist = JsonConvert.DeserializeObject<List<TemplateContentDto>>(custominfo.content_json);
                            foreach (TemplateContentDto custom in customtemplist)
                            {
                                custom.mateContent = HttpUtility.UrlDecode(custom.mateContent, Encoding.UTF8);
                                if (custom.mateContent.Contains("[预计等待时间]"))
                                {
                                    // WaitingTime goes through NumberToDate like the other
                                    // timestamps, while WaitingNumber is inserted as given.
                                    custom.mateContent = custom.mateContent.Replace("[预计等待时间]", obj.WaitingTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));
                                }
                                if (custom.mateContent.Contains("[排队号]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[排队号]", obj.LineupCode);
                                }
                                if (custom.mateContent.Contains("[等待人数]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[等待人数]", obj.WaitingNumber );
                                }
                                if (custom.mateContent.Contains("[取号时间]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[取号时间]", obj.NumberRetrievalTime.ToString().NumberToDate("yyyy-MM-dd HH:mm:ss"));
                                }
                                if (custom.mateContent.Contains("[门店]"))
                                {
                                    custom.mateContent = custom.mateContent.Replace("[门店]", obj.ShopName);
                                }
                                if (custom.mateContent.Length > 20)
                                {
                                    custom.mateContent = custom.mateContent.Substring(0, 20);
                                }
                                list.Add(new Tuple<string, string, Color>(Microsoft.JScript.GlobalObject.unescape(custom.key), custom.mateContent, Color.Black));

                            }

                        }
                        break;
                    // Any other key leaves the list empty, and the message still goes out with no
                    // data items.
                    default:
                        break;
                }
                data = list.ToArray();
                // The final field list is logged before sending.
                LoggerHelper.Monitor($"发送类目消息模板组合发送参数：{JsonConvert.SerializeObject(data)}");
                // Cleared so that the value returned is the one MuchOpenIdSend writes through its
                // out parameter.
                weChatErrorMessageResult = null;
                try
                {
                    // The jump URL is recorded at the error log level.
                    LoggerHelper.Error("跳转地址：\n" + url);
                    // Sends under the current company and app, with the overwritten Token_Value as
                    // user name and the template row's temp_code. For AuthType 1, that code
                    // belongs to the source company.
                    MuchOpenIdSend(_WorkContext.AuthorizerAppID, _WorkContext.CompID, Token_Value, OpenID, info.temp_code, url, Color.Black, data, out weChatErrorMessageResult);

                }
                catch (Exception ex)
                {
                    // Send errors are logged and their text is returned in errmsg; nothing is
                    // rethrown.
                    weChatErrorMessageResult.errmsg = ex.Message;
                    LoggerHelper.Error("微信模板推送错误：" + ex.Message, ex);
                }
            }
            // Returns a -99999 refusal, the -99999 result with an empty errmsg when no template
            // matched, or the result MuchOpenIdSend produced.
            return weChatErrorMessageResult;
        }

        /// <summary>
        /// 根据OpenId推送消息
        /// </summary>
        /// <param name="authorizerAppID"></param>
        /// <param name="compId"></param>
        /// <param name="touser"></param>
        /// <param name="templateId"></param>
        /// <param name="detailUrl"></param>
        /// <param name="topColor"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public long MuchOpenIdSend(string authorizerAppID, int compId, string userName, string touser, string templateId,
            string detailUrl, Color topColor, Tuple<string, string, Color>[] data, out ErrorMessage errorMessage)
        { 
            // Preset to -99999 with an empty message. If no member row matches, no send runs and
            // this value comes back with a return value of 0.
            errorMessage = new ErrorMessage(-99999, "");
            // Ends as the return value of the last Send; earlier results are not kept.
            long msg = 0;
            // The inner query finds the MemIDs that own touser in this company: a non-AppType-2
            // row whose AppID is the app or "compId_app" (e.g. "205_wxapp"), or any AppType 2 row.
            // The outer query returns every non-AppType-2 row of those members, so each of their
            // OpenIDs receives the message.
            foreach (var item in _GarvetraDapperHelper.Instance.Get<WxMember>($@"select * from wx_member where CompID={compId} and MemID in (
                                           select MemID from wx_member where CompID={compId} and  OpenID = '{EscapeSqlValue(touser)}' and (AppType<>2 and  (AppID ='{EscapeSqlValue(authorizerAppID)}' or AppID ='{compId}_{EscapeSqlValue(authorizerAppID)}') or AppType=2)) and AppType<>2"))
            {
                // errorMessage is passed by ref, so every Send works on the same variable and the
                // caller sees its state after the last one. The template id, URL and data are
                // identical for every recipient.
                msg = TemplateMessageService.Send(userName, item.OpenID, templateId, detailUrl, Color.Black, data, ref errorMessage);

            }
            return msg;
        }

        //TempKey模板查询
        public WxPushMsgCategoryTemplate GetTemplateByTempKey(string tempKey)
        {
            // The current company's own row for the key, filtered by app and auth_type. State and
            // binding are not checked, so disabled or unbound rows are returned too.
            return _GarvetraDapperHelper.Instance.Single<WxPushMsgCategoryTemplate>($@"select * from wx_push_msg_category_template where authorizer_appid='{EscapeSqlValue(_WorkContext.AuthorizerAppID)}' and compId={_WorkContext.CompID} and temp_key='{EscapeSqlValue(tempKey)}' and auth_type={_WorkContext.AuthType}");
        }

        //按TempKey查询主商户模板
        public WxPushMsgCategoryTemplate FindWxPushMsgCategoryTemplateInfo(string TempKey, int compid)
        {
            // Unlike GetTemplateByTempKey, the company is first mapped through GetMemjiujiuCompID
            // and auth_type is not filtered. The app still comes from the context, not from the
            // compid argument.
            int CompID = Convert.ToInt32(new CompService().GetMemjiujiuCompID(compid));
            return _GarvetraDapperHelper.Instance.Single<WxPushMsgCategoryTemplate>($@"select * from wx_push_msg_category_template where authorizer_appid='{EscapeSqlValue(_WorkContext.AuthorizerAppID)}' and compId={CompID} and temp_key='{EscapeSqlValue(TempKey)}'");
        }

        private static string EscapeSqlValue(string value)
        {
            // MySqlHelper.EscapeString backslash-escapes quote characters and backslashes, so a'b
            // becomes a\'b inside the single-quoted literals above. Null becomes the empty string,
            // and values inserted without quotes, such as ids, do not pass through here.
            return global::MySql.Data.MySqlClient.MySqlHelper.EscapeString(value ?? string.Empty);
        }
    }
}
