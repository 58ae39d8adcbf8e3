/*
 * Keeps each company's WeChat push template rows in line with the configured system template list,
 * pages and edits them, and builds and sends template messages from them. The repository changes
 * only take effect at _UnitOfWork.Commit, while the bulk enable or disable runs as direct SQL on
 * the write connection. Reads for sending go through a cache keyed by the lower-cased company
 * code, and every write path calls RemoveCacheList afterwards so the next lookup reloads from the
 * database. The first page of the paged list calls InitSystemTemplate before it reads.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Luck.Weixin.DTO;
using Luck.Weixin.Application;
using Omu.ValueInjecter;
using Luck.Garvetra.DTO.Order;

namespace Luck.Garvetra.Application
{
    public partial class WxPushMsgTemplateService : ServiceBase
    {
        /// <summary>
        /// Built over both the write and read contexts of the unit of work; its Create, Update and
        /// Delete calls are saved together by _UnitOfWork.Commit.
        /// </summary>
        private readonly IWxPushMsgTemplateRepository _wx_push_msg_templateRepository;
        private readonly IWxPushMsgCategoryTemplateRepository _WxPushMsgCategoryTemplateRepository;
        /// <summary>
        /// Uses the write connection string; EnableAllWxTempMsg sends its SQL through it directly,
        /// without going through _UnitOfWork.Commit.
        /// </summary>
        private GarvetraDapperHelper _GarvetraWriteDapperHelper;
        private GarvetraDapperHelper _GarvetraDapperHelper;
        public WxPushMsgTemplateService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _wx_push_msg_templateRepository = new WxPushMsgTemplateRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _WxPushMsgCategoryTemplateRepository = new WxPushMsgCategoryTemplateRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GarvetraWriteDapperHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql, _WorkContext.ConnectString);
            _GarvetraDapperHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql, _WorkContext.ReadConnectString);
        }

        /// <summary>
        /// Deletes, creates or re-tokens the current company's rows so they match the config list,
        /// commits once, clears the cache and logs the outcome as the status.
        /// </summary>
        public ToResultJson InitSystemTemplate()
        {
            var result = new ToResultJson();
            var list = ConfigureManager.WxPushMsgTemplateConfig._wxpushmsg;
            var ids = list.Select(p => p.TempId);
            // Removes company rows whose TempId is no longer configured; an empty config list
            // matches no TempId, so every row of the company is deleted.
            _wx_push_msg_templateRepository.Delete(p => p.CompID == _WorkContext.CompID && !ids.Contains(p.TempId));
            var msgTempList = GetList();

            if (msgTempList.Count > 0)
            {
                // Equal counts are taken to mean every template already exists, so only Token is
                // refreshed; with 5 configured and 3 stored, the 2 missing ones are created and
                // the 3 found are re-tokened.
                if (msgTempList.Count != list.Count)
                {
                    foreach (var item in list)
                    {
                        var pushMsgTemplates = msgTempList.Find(p => p.TempId == item.TempId);
                        // A stored row with a blank Id counts as missing, so a new row with a
                        // fresh Id is created for that TempId.
                        if (pushMsgTemplates == null || string.IsNullOrWhiteSpace(pushMsgTemplates.Id))
                        {
                            var wxPushMsgTemplates = new WxPushMsgTemplate
                            {
                                Id = IdWorker.Current.nextId(),
                                TempId = item.TempId,
                                TempKey = item.TempKey,
                                TempName = item.TempName,
                                ReplyMsg = item.ReplyMsg,
                                Industry = item.Industry,
                                HeadColor = item.HeadColor,
                                TextColor = item.TextColor,
                                State = Convert.ToByte(item.State),
                                Token = _WorkContext.OriginalAppID,
                                CompID = _WorkContext.CompID
                            };
                            _wx_push_msg_templateRepository.Create(wxPushMsgTemplates);
                        }
                        else
                        {
                            pushMsgTemplates.Token = _WorkContext.OriginalAppID;
                            _wx_push_msg_templateRepository.Update(pushMsgTemplates);
                        }
                    }
                }
                else
                {
                    foreach (var item in msgTempList)
                    {
                        item.Token = _WorkContext.OriginalAppID;
                        _wx_push_msg_templateRepository.Update(item);
                    }
                }
            }
            else
            {
                // A company with no rows yet gets one new row for each configured template.
                foreach (var item in list)
                {
                    var wxPushMsgTemplates = new WxPushMsgTemplate
                    {
                        Id = IdWorker.Current.nextId(),
                        TempId = item.TempId,
                        TempKey = item.TempKey,
                        TempName = item.TempName,
                        ReplyMsg = item.ReplyMsg,
                        Industry = item.Industry,
                        HeadColor = item.HeadColor,
                        TextColor = item.TextColor,
                        State = Convert.ToByte(item.State),
                        Token = _WorkContext.OriginalAppID,
                        CompID = _WorkContext.CompID
                    };
                    _wx_push_msg_templateRepository.Create(wxPushMsgTemplates);
                }
            }

            // Status is 1 only when the commit reports success, and it is cast to a byte for the
            // log below.
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            RemoveCacheList();

            CreateLog(null, null, ActionsType.Save, I18n.T("初始化微信模板消息"), "", (byte)result.status);
            return result;
        }
        /// <summary>
        /// 得到结果集
        /// </summary>
        /// <returns></returns>
        public List<WxPushMsgTemplateOutputDto> GetList(int pageIndex, int pageSize, out int records)
        {
            // Every request for page 1 re-runs the sync and commit before listing.
            if (pageIndex == 1)
            {
                //初始化模板
                InitSystemTemplate();
            }
            var wxPushMsgTemplates = new List<WxPushMsgTemplate>();
            // These five keys are never shown in this list, whatever modules are enabled.
            wxPushMsgTemplates = GetList().Where(p => p.TempKey != WxPushMsgTemplateKeyConst.HYDQTX && p.TempKey != WxPushMsgTemplateKeyConst.HYTKTZ && p.TempKey != WxPushMsgTemplateKeyConst.YEBZTX && p.TempKey != WxPushMsgTemplateKeyConst.HYPCTX && p.TempKey != WxPushMsgTemplateKeyConst.HYXXQRTZ).ToList();
            if (!_WorkContext.SoftModuleJson.Contains(SoftModulesConst.MARKETING_CENTER_MEMREMIND))
            {
                //没有开通会员提醒功能
                wxPushMsgTemplates = wxPushMsgTemplates.Where(p => p.TempKey != WxPushMsgTemplateKeyConst.HYDQTX).ToList();
            }
            // Without the reservation module, the two reservation notice templates are hidden as
            // well.
            if (!_WorkContext.SoftModuleJson.Contains(SoftModulesConst.RESERVATION_MANAGER_PROJECT))
            {
                //没有开通预定管理
                wxPushMsgTemplates = wxPushMsgTemplates.Where(p => p.TempKey != WxPushMsgTemplateKeyConst.YYCGTZ && p.TempKey != WxPushMsgTemplateKeyConst.YYJJDSTZ).ToList();
            }

            // The total is counted after filtering and before paging.
            records = wxPushMsgTemplates.Count;

            // Sorted by Id so pages are stable; pageIndex 2 with pageSize 10 skips 10 rows and
            // takes the next 10.
            return wxPushMsgTemplates.OrderBy(p => p.Id).Skip((pageIndex - 1) * pageSize).Take(pageSize).Select(p => new WxPushMsgTemplateOutputDto
            {
                Id = p.Id,
                HeadColor = p.HeadColor,
                Industry = p.Industry,
                ReplyMsg = p.ReplyMsg,
                State = p.State,
                TempCode = p.TempCode,
                TempId = p.TempId,
                TempKey = p.TempKey,
                TempName = p.TempName,
                TextColor = p.TextColor,
                Descript = p.Descript
            }).ToList();
        }

        public ToResultJson Update(WxPushMsgTemplateInputDto inputDto)
        {
            // The company filter makes an Id from another company return the not-found code.
            var wxPushMsgTemplate = _wx_push_msg_templateRepository.Find(p => p.Id == inputDto.Id && p.CompID == _WorkContext.CompID);
            if (wxPushMsgTemplate is null)
            {
                return new ToResultJson(0, "151001");//模版消息不存在
            }
            // The copy keeps the values from before the edit so the log can record both old and
            // new.
            var oldWxPushMsgTemplate = ObjectExtension.DeepCopyByReflect(wxPushMsgTemplate);
            // A null TempCode is stored as null. Only TempCode is trimmed, and Descript is stored
            // exactly as sent.
            wxPushMsgTemplate.TempCode = inputDto.TempCode?.Trim();
            wxPushMsgTemplate.Descript = inputDto.Descript;
            wxPushMsgTemplate.State = inputDto.State;
            _wx_push_msg_templateRepository.Update(wxPushMsgTemplate);
            var result = new ToResultJson();
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            if (result.status!=1)
            {
                result.code = ResultCodes.Save_ERROR_009902;
                result.msg = I18n.T("修改模板消息发生错误");
            }
            else
            {
                result.code = "000000";
                result.msg = I18n.T("操作成功");
            }
          
            // The log is written whether or not the commit succeeded, with the result message
            // attached.
            CreateLog(oldWxPushMsgTemplate, wxPushMsgTemplate, ActionsType.Update, I18n.T("修改模板消息"), result.msg, (byte)result.status);
            RemoveCacheList();
            return result;
        }

     
        /// <summary>
        /// 启用或停用公司全部模板消息
        /// </summary>
        public ToResultJson EnableAllWxTempMsg(int state)
        {
            // Starts as failed with code 009902 and only becomes success when at least one row is
            // reported updated.
            var res = new ToResultJson(0, "009902");
            res.status = _GarvetraWriteDapperHelper.Instance.Update("update wx_push_msg_template set State=@State where CompID=@CompID", new { State = state, CompID = _WorkContext.CompID }) > 0 ? 1 : 0;
            if (res.status == 1)
            {
                res.code = "000000";
                res.msg = I18n.T("操作成功");
            }
            // The cache is cleared even when nothing was updated.
            RemoveCacheList();
            CreateLog(null, null, ActionsType.Edit, I18n.T("启用停用模板消息"), state.ToString(), (byte)res.status);
            return res;
        }

        /// <summary>
        /// 公司某一模板消息；没有时为空对象
        /// </summary>
        public WxPushMsgTemplateOutputDto GetTemplateMsg(int compId, string tempKey)
        {
            // Returns an empty DTO rather than null when no template matches, so callers can read
            // its fields without a null check.
            var templateMsg = new WxPushMsgTemplateOutputDto();
            // The cached list holds only the current company's rows, so a compId other than the
            // current company finds nothing.
            var template = GetCacheList().Find(p => p.CompID == compId && p.TempKey == tempKey);
            if (template != null)
            {
                templateMsg.InjectFrom(template);
            }
            return templateMsg;
        }

        /// <summary>
        /// 发送模板消息：first 为模板的回复语，keyword1.. 依次为 data 的各值（ExpandoObject 的各项、对象的各属性；会员通知为卡号、姓名、时间），
        /// remark 为 remark；data 带 Id 时链接到该单的详情
        /// </summary>
        public ErrorMessage GetWaChartNew(object data, string tempKey, MemCard member, string openId, string token, string tempCode, string remark)
        {
            // If no template is found, ReplyMsg is empty and both colors fall back to black.
            var template = GetTemplateMsg(_WorkContext.CompID, tempKey);
            var textColor = HtmlColor(template.TextColor);
            var fields = new List<Tuple<string, string, Color>> { Tuple.Create("first", template.ReplyMsg ?? string.Empty, textColor) };
            string orderId = null;
            var values = new List<object>();
            // Null or MemCard data yields three keywords from member: card ID, card name and the
            // current time as a long; a null member gives empty text for the first two.
            if (data == null || data is MemCard)
            {
                values.Add(member?.CardID);
                values.Add(member?.CardName);
                values.Add(DateTime.Now.ToLongValue());
            }
            else if (data is IDictionary<string, object> items)
            {
                foreach (var item in items)
                {
                    if (item.Key == "Id") orderId = Convert.ToString(item.Value); else values.Add(item.Value);
                }
            }
            else
            {
                // For plain objects, each property except "Id" becomes a keyword, in the order
                // GetProperties returns them.
                foreach (var property in data.GetType().GetProperties())
                {
                    if (property.Name == "Id") orderId = Convert.ToString(property.GetValue(data)); else values.Add(property.GetValue(data));
                }
            }
            // Numbering starts at 1, so values [A, B] become keyword1 = A and keyword2 = B.
            for (int i = 0; i < values.Count; i++)
            {
                fields.Add(Tuple.Create("keyword" + (i + 1), TemplateText(values[i]), textColor));
            }
            if (!string.IsNullOrEmpty(remark))
            {
                fields.Add(Tuple.Create("remark", remark, textColor));
            }
            // Without an Id, the message carries no link; otherwise the link passes company,
            // template key and order id to the authorize page.
            string url = string.IsNullOrWhiteSpace(orderId) ? string.Empty : $"{Configs.AppSettingsValue("WeChatDomain")}/ThirdOAuth2/Authorize?WeChatCompID={_WorkContext.CompID}&type=MemCard&action=MPBillDetail&tempkey={tempKey}&orderid={orderId}";
            var errorMessage = new ErrorMessage();
            // The caller's tempCode is sent, not the stored TempCode; failures come back through
            // the ref ErrorMessage rather than as exceptions thrown here.
            TemplateMessageService.Send(token, openId, tempCode, url, HtmlColor(template.HeadColor), fields.ToArray(), ref errorMessage);
            return errorMessage;
        }

        /// <summary>
        /// Blank values give black; anything else is parsed by ColorTranslator.FromHtml, so
        /// "#FF0000" gives red.
        /// </summary>
        private static Color HtmlColor(string color)
        {
            return string.IsNullOrWhiteSpace(color) ? Color.Black : ColorTranslator.FromHtml(color);
        }

        /// <summary>
        /// 时间数（yyyyMMddHHmmss）写成时间，金额去掉多余的 0，商品明细写成“名称：数量单位”
        /// </summary>
        private static string TemplateText(object value)
        {
            if (value is long number) return number.ToString().NumberToDate();
            if (value is decimal money) return money.RemoveZero();
            if (value is IEnumerable<MemWxOrderDetailDto> details) return string.Join("，", details.Select(p => p.GoodsName + "：" + p.Number.RemoveZero() + p.Unit));
            return Convert.ToString(value) ?? string.Empty;
        }

        /// <summary>
        /// 公司的全部模板消息
        /// </summary>
        public List<WxPushMsgTemplate> GetList()
        {
            return _wx_push_msg_templateRepository.Get(p => p.CompID == _WorkContext.CompID).ToList();
        }

        /// <summary>
        /// On a cache miss the loader runs GetList and its result is stored under this key.
        /// </summary>
        private List<WxPushMsgTemplate> GetCacheList()
        {
            return LuckCache.CacheInstance.Get($"{_WorkContext.CompCode.ToLower()}:WxPushMsgTemplate:All", () => GetList());
        }

        /// <summary>
        /// Must use the same key as GetCacheList, or stale templates would keep being served.
        /// </summary>
        public void RemoveCacheList()
        {
            LuckCache.CacheInstance.Remove($"{_WorkContext.CompCode.ToLower()}:WxPushMsgTemplate:All");
        }

    }
}
