/*
 * Manages a company's WeChat custom menu records and publishes them as a live WeChat menu. Each
 * menu row is scoped by the work context's CompID: MenuType "0" marks a top-level entry, and "1"
 * marks a child linked by MenuParentId. List reads go through a per-company cache, and each save
 * or delete clears that cache after committing, so the next read reloads from the repository.
 * SaveWxCustomMenu runs VerifyWxCustomMenu before writing. CreateWxCustomMenu turns the stored
 * rows into button and container objects through MenuHelper and sends them under OriginalAppID.
 */
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Luck.Weixin.Application;
using Luck.Weixin.DTO;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 微信服务类
    /// </summary>
    public class WxCustomMenuService : ServiceBase
    {
        #region 构造函数
        /// <summary>
        /// Repository for menu rows; every query in this class filters it by _WorkContext.CompID.
        /// </summary>
        private readonly IWxCustomMenuRepository _wx_custom_menuRepository;
        /// <summary>
        /// 关键字回复自定义
        /// </summary>
        private readonly IWxReplyMsgRepository _wx_reply_msgRepository;

        /// <summary>
        /// Both repositories are built over the same unit-of-work Context and ReadContext, so one
        /// _UnitOfWork.Commit persists writes made through either.
        /// </summary>
        public WxCustomMenuService(Server.Application.ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            _wx_custom_menuRepository = new WxCustomMenuRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _wx_reply_msgRepository = new WxReplyMsgRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }    
        #endregion

        #region 菜单管理
        /// <summary>
        /// 获自定义菜单
        /// </summary>
        /// <returns></returns>
        public List<WxCustomMenuDto> GetWxCustomMenuList()
        {
            // Reads from the cache rather than the repository, then sorts by MenuSoft descending,
            // so a larger MenuSoft comes first. The projection copies no MiniprogramAppID or
            // MiniprogramPagepath, so callers needing those use GetWxCustomMenuInfo.
            return GetCacheList().OrderByDescending(p => p.MenuSoft).Select(p => new WxCustomMenuDto()
            {
                Id = p.Id,
                MenuName = p.MenuName,
                MenuType = p.MenuType,
                Type = p.Type,
                MenuKey = p.MenuKey,
                MenuUrl = p.MenuUrl,
                MenuSoft = p.MenuSoft,
                MenuParentId = p.MenuParentId
            }).ToList();
        }

        /// <summary>
        /// 获取自定义菜单model
        /// </summary>
        /// <param name="Id">菜单Id</param>
        /// <returns></returns>
        public WxCustomMenuDto GetWxCustomMenuInfo(string Id)
        {
            // Looks up by both CompID and Id, so an Id from another company yields null just like
            // an unknown Id.
            var value = _wx_custom_menuRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == Id);
            WxCustomMenuDto model = null;
            if (value != null)
            {
                model = new WxCustomMenuDto();
                // InjectFrom copies same-named properties from the entity into the DTO.
                model.InjectFrom(value);
            }
            return model;
        }

        /// <summary>
        /// 删除微信菜单
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public ToResultJson DelWxCustomMenu(string Id)
        {
            //传回状态
            var toResultJson = new ToResultJson();

            #region 检测是否可以删除
            var info = _wx_custom_menuRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == Id);

            // A missing row or one with a blank Id returns code 150401 without touching the
            // database.
            if (info == null || string.IsNullOrWhiteSpace(info.Id))
            {
                return new ToResultJson(0, "150401");
            }
            // A top-level entry ("0") can only be removed once it has no children; any MenuType
            // "1" row whose MenuParentId equals this Id blocks deletion with code 150402. Child
            // rows are deleted without this check.
            if (info.MenuType == "0")
            {
                if (_wx_custom_menuRepository.Get(p => p.CompID == _WorkContext.CompID && p.MenuType == "1" && p.MenuParentId == info.Id, null, true).Count > 0)
                {
                    return new ToResultJson(0, "150402");
                }
            }
            #endregion

            _wx_custom_menuRepository.Delete(info);

            // Commit decides the status: 1 when it returns true, 0 otherwise; the message text is
            // then built from that status.
            toResultJson.status = _UnitOfWork.Commit() ? 1 : 0;

            toResultJson.msg = string.Format("{0}{1}", I18n.T("删除微信菜单", "zh_CN"), (toResultJson.status == 1 ? I18n.T("成功", "zh_CN") : I18n.T("失败", "zh_CN")));

            // Logs with no previous value and the deleted entity as subject, passing the status
            // byte so failed deletions are logged too.
            CreateLog(null, info, ActionsType.Delete, I18n.T("删除微信菜单", "zh_CN"), toResultJson.msg, (byte)toResultJson.status);
            // Cleared whether or not the commit succeeded, so the next GetCacheList re-reads the
            // repository.
            RemoveCacheList();

            return toResultJson;
        }

        /// <summary>
        /// 保存微信自定义菜单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson SaveWxCustomMenu(WxCustomMenuDto model)
        {
            //传回状态
            var toResultJson = new ToResultJson();

            #region 效验数据
            string msg = "";
            // A validation failure returns status 0 with the error code from VerifyWxCustomMenu as
            // the message, before any entity is built.
            if (!VerifyWxCustomMenu(model, out msg))
            {
                return new ToResultJson(0, msg);
            }
            #endregion

            //创建或修改
            WxCustomMenu info = new WxCustomMenu();
            // A blank Id means create; otherwise the existing row is updated.
            if (string.IsNullOrWhiteSpace(model.Id))
            {
                #region 添加
                // Id and CompID are assigned after InjectFrom, so the values copied from the DTO
                // cannot override them.
                info.InjectFrom(model);
                info.Id = IdWorker.Current.nextId();
                info.CompID = _WorkContext.CompID;
                _wx_custom_menuRepository.Create(info);

                // Status follows Commit; a failure also sets code 009902 alongside the message.
                toResultJson.status = _UnitOfWork.Commit() ? 1 : 0;
                if (toResultJson.status != 1)
                {
                    toResultJson.code = "009902";
                    toResultJson.msg = "添加失败！";
                }
                else
                {
                    toResultJson.msg = "添加成功！";
                }
                // Logged with the DTO as subject, whether the commit succeeded or not.
                CreateLog(null, model, ActionsType.Create, I18n.T("添加微信菜单", "zh_CN"), "", (byte)toResultJson.status);
                #endregion
            }
            else
            {
                #region 修改
                // Re-fetched with the CompID filter, so an Id belonging to another company is
                // reported as not found (150401).
                info = _wx_custom_menuRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == model.Id);
                if (info == null)
                {
                    return new ToResultJson(0, "150401"); 
                }

                // When the stored mini-program AppID is null or empty, both mini-program fields
                // are set to empty strings before the snapshot, so the logged old value holds
                // empty strings rather than null.
                if (string.IsNullOrEmpty(info.MiniprogramAppID))
                {
                    info.MiniprogramAppID = string.Empty;
                    info.MiniprogramPagepath = string.Empty;
                }

                // Snapshot taken before the fields are overwritten; it is the "before" value
                // passed to CreateLog.
                var oldInfo = info.DeepCopyByReflect();
                // Only these fields are copied from the DTO; the stored row's Id and CompID stay
                // as they were.
                info.MenuName = model.MenuName;
                info.Type = model.Type;
                info.MenuType = model.MenuType;
                info.MenuKey = model.MenuKey;
                info.MenuUrl = model.MenuUrl;
                info.MenuSoft = model.MenuSoft;
                info.MenuParentId = model.MenuParentId;
                info.MiniprogramAppID = model.MiniprogramAppID;
                info.MiniprogramPagepath = model.MiniprogramPagepath;
                _wx_custom_menuRepository.Update(info);

                toResultJson.status = _UnitOfWork.Commit() ? 1 : 0;
                if (toResultJson.status != 1)
                {
                    toResultJson.code = "009902";
                    toResultJson.msg = "修改失败！";
                }
                else
                {
                    toResultJson.msg = "修改成功！";
                }
                CreateLog(oldInfo, info, ActionsType.Modify, I18n.T("修改微信菜单信息", "zh_CN"), "", (byte)toResultJson.status);
                #endregion
            }
            // Runs after either branch, including after a failed commit; the early returns above
            // skip it.
            RemoveCacheList();

            return toResultJson;
        }

        /// <summary>
        /// 查询是否满足自定义需求
        /// </summary>
        /// <param name="model"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public bool VerifyWxCustomMenu(WxCustomMenuDto model, out string msg)
        {
            // list is a company-scoped query; each Count below runs against it separately.
            msg = "";
            var list = _wx_custom_menuRepository.GetAll().Where(p => p.CompID == _WorkContext.CompID);
            if (string.IsNullOrWhiteSpace(model.Id))
            {
                // For a new entry, a name already used in the company is rejected with 150403.
                if (list.Where(p => p.MenuName == model.MenuName).Count() > 0)
                {
                    msg = "150403"; 
                    return false;
                }

                if (model.MenuType == "0")
                {
                    // Rejects when more than two top-level rows already exist, so at most three
                    // can be created. With 2 existing, Count is 2 and the third is allowed; with 3
                    // existing, Count is 3 and a fourth is refused with 150404.
                    if (list.Where(p => p.MenuType == "0").Count() > 2)
                    {
                        msg = "150404";
                        return false;
                    }
                }

                if (model.MenuType == "1")
                {
                    // Same rule per parent: with 5 children already under MenuParentId, Count is 5
                    // > 4 and a sixth is refused with 150405, so each parent holds at most five.
                    if (list.Where(p => p.MenuType == "1" && p.MenuParentId == model.MenuParentId).Count() > 4)
                    {
                        msg = "150405";
                        return false;
                    }
                }
            }
            else
            {
                // Edits exclude the row's own Id from each count, so an existing entry can be
                // re-saved without counting itself. For example, a third top-level entry sees only
                // 2 others and passes.
                if (model.MenuType == "0")
                {
                    if (list.Where(p => p.MenuType == "0" && p.Id != model.Id).Count() > 2)
                   {
                        msg = "150404"; 
                        return false;
                   }
                }
                if (model.MenuType == "1")
                {
                    // Counts siblings under the target parent, so moving a child to a parent that
                    // already has five other children is refused.
                    if (list.Where(p => p.MenuType == "1" && p.MenuParentId == model.MenuParentId && p.Id != model.Id).Count() > 4)
                    {
                        msg = "150405"; 
                        return false;
                    }
                }
              
                // The duplicate-name check for edits returns 150406, a different code from the
                // 150403 used on creation.
                if (list.Where(p => p.MenuName == model.MenuName && p.Id != model.Id).Count() > 0)
                {
                    msg = "150406"; 
                    return false;
                }
            }
            return true;
        } 
        #endregion

        #region 关键字回复
        /// <summary>
        /// 获取所有的关键字
        /// </summary>
        /// <returns></returns>
        public List<ReplyMsgKeyWordsDto> GetAllReplyMsgKeyWords()
        {
            // Scoped to the company and sorted newest first by CreateTime; only the keywords field
            // is carried into the result.
            List<ReplyMsgKeyWordsDto> list = _wx_reply_msgRepository.Get(p => p.CompID == _WorkContext.CompID).OrderByDescending(p => p.CreateTime).Select(p => new ReplyMsgKeyWordsDto()
            {
                keywords = p.keywords
            }).ToList();
            return list;
        } 
        #endregion

        #region 微信菜单生成
        /// <summary>
        /// 生成微信菜单
        /// </summary>
        /// <returns></returns>
        public ToResultJson CreateWxCustomMenu()
        {
            var model = new ToResultJson();
            // Publishing requires an authorised AppID in the work context; without one, code
            // 150407 is returned.
            if (string.IsNullOrWhiteSpace(_WorkContext.AuthorizerAppID))
            {
                model.status = 0;
                model.msg = "！";
                return new ToResultJson(0, "150407");
            }

            string url = string.Empty;
            #region 取出所有菜单信息
            List<BaseMenuDto> list = new List<BaseMenuDto>();
            // All company rows are loaded once; top-level entries and their children are then
            // picked from this in-memory list.
            var ListAll = _wx_custom_menuRepository.Get(p => p.CompID == _WorkContext.CompID).OrderByDescending(p => p.MenuSoft).ToList();
            // A company with no menu rows returns code 150408.
            if (ListAll.Count == 0)
            {
                model.status = 0;
                model.msg = "";
                return new ToResultJson(0, "150408");
            }
            // Only MenuType "0" rows start a button; children reach the menu solely through their
            // parent, so a child whose parent Id matches no top-level row is never published.
            foreach (var item in ListAll.Where(p => p.MenuType == "0").OrderByDescending(p => p.MenuSoft).ToList())
            {
                url = string.Empty;
                // Children are matched by MenuParentId alone and sorted by MenuSoft descending,
                // the same order as the top level.
                var cmList = ListAll.Where(p => p.MenuParentId == item.Id).OrderByDescending(p => p.MenuSoft).ToList();
                // A top-level entry with no children becomes a single button whose kind comes from
                // Type; one with children becomes a container in the else branch.
                if (cmList.Count() < 1)
                {
                    switch (item.Type)
                    {
                        case "click":
                            // Top-level button names longer than four characters are cut to their
                            // first four; for example, a six-character name keeps only its first
                            // four characters.
                            list.Add(MenuHelper.CreateItem(MenuTypeEnum.KeyClick, item.MenuName.Length > 4 ? item.MenuName.Substring(0, 4) : item.MenuName, item.MenuKey));
                            break;
                        case "view":
                            if (item.MenuUrl.IndexOf("https://") == -1 && item.MenuUrl.IndexOf("http://") == -1 && item.MenuUrl.IndexOf("action") >= 0)
                            {
                                // ServiceType "0" selects the SubscriptionNumberAuthorize entry
                                // instead of Authorize.
                                if (_WorkContext.ServiceType == "0")
                                {
                                    url = Configs.AppSettingsValue("WeChatDomain", "") + "/ThirdOAuth2/SubscriptionNumberAuthorize?WeChatCompID=" + _WorkContext.CompID.ToString() + "&" + item.MenuUrl;
                                }
                                else
                                {
                                    url = Configs.AppSettingsValue("WeChatDomain", "") + "/ThirdOAuth2/Authorize?WeChatCompID=" + _WorkContext.CompID.ToString() + "&" + item.MenuUrl;
                                }
                            }
                            else
                            {
                                url = item.MenuUrl;
                            }
                            // Link-style entries (view, tel, GPS) are all added through
                            // MenuTypeEnum.ScanPrompt, with the built URL as the value.
                            list.Add(MenuHelper.CreateItem(MenuTypeEnum.ScanPrompt, item.MenuName.Length > 4 ? item.MenuName.Substring(0, 4) : item.MenuName, url));
                            break;
                        case "miniprogram":
                            if (item.MenuUrl.IndexOf("https://") == -1 && item.MenuUrl.IndexOf("http://") == -1)
                            {
                                // A relative path containing "WeChart" is prefixed with the
                                // WeChatDomain setting and given WeChatAppID and CompID query
                                // parameters; other relative paths are passed as they are.
                                if (item.MenuUrl.IndexOf("WeChart") >= 0)
                                {
                                    url = Configs.AppSettingsValue("WeChatDomain", "") + item.MenuUrl + "?WeChatAppID=" + _WorkContext.AuthorizerAppID + "&CompID=" + _WorkContext.CompID.ToString();
                                }
                                else
                                {
                                    url = item.MenuUrl;
                                }
                            }
                            else
                            {
                                url = item.MenuUrl;
                            }
                            // Any exception from building the mini-program button stops publishing
                            // and returns the exception's message with code 150408. Top-level
                            // mini-program names are cut at seven characters, not four.
                            try
                            {
                                list.Add(MenuHelper.CreateItemByMiniprogramProgram(MenuTypeEnum.MiniprogramProgram, item.MenuName.Length > 7 ? item.MenuName.Substring(0, 7) : item.MenuName, url, item.MiniprogramAppID, item.MiniprogramPagepath));
                            }
                            catch (Exception ex)
                            {
                                model.msg = ex.Message;
                                model.status = 0;
                                model.code = "150408";
                                return model;
                            }
                            break;
                        case "tel":
                            // Phone entries link to the CallNumber page on the WeChatDomain
                            // setting, passing MenuKey as the Tel parameter.
                            url = Configs.AppSettingsValue("WeChatDomain", "") + "/CallNumber.html?WeChatAppID=" + _WorkContext.AuthorizerAppID + "&CompID=" + _WorkContext.CompID.ToString() + "&Tel=" + item.MenuKey;
                            list.Add(MenuHelper.CreateItem(MenuTypeEnum.ScanPrompt, item.MenuName.Length > 4 ? item.MenuName.Substring(0, 4) : item.MenuName, url));
                            break;
                        case "GPS":
                            var pointList = item.MenuKey.Split(',');
                            // MenuKey is inserted unchanged as the destination of the navigation
                            // URL, followed by ",endpoint".
                            url = "https://uri.amap.com/navigation?from=&to=" + item.MenuKey + ",endpoint&mode=car&policy=1&src=mypage&callnative=0&platform=mobile";
                            list.Add(MenuHelper.CreateItem(MenuTypeEnum.ScanPrompt, item.MenuName.Length > 4 ? item.MenuName.Substring(0, 4) : item.MenuName, url));
                            break;
                        case "scancode_push":
                            // Scan, photo and location types carry no user data; each is given a
                            // fixed key string from "1" to "6".
                            list.Add(MenuHelper.CreateItem(MenuTypeEnum.ScanCodePush, item.MenuName.Length > 4 ? item.MenuName.Substring(0, 4) : item.MenuName, "1"));
                            break;
                        case "scancode_waitmsg":
                            list.Add(MenuHelper.CreateItem(MenuTypeEnum.ScanCodeWaitMsg, item.MenuName.Length > 4 ? item.MenuName.Substring(0, 4) : item.MenuName, "2"));
                            break;
                        case "pic_sysphoto":
                            list.Add(MenuHelper.CreateItem(MenuTypeEnum.PicSysPhoto, item.MenuName.Length > 4 ? item.MenuName.Substring(0, 4) : item.MenuName, "3"));
                            break;
                        case "pic_photo_or_album":
                            list.Add(MenuHelper.CreateItem(MenuTypeEnum.PicPhotoOrAlbum, item.MenuName.Length > 4 ? item.MenuName.Substring(0, 4) : item.MenuName, "4"));
                            break;
                        case "pic_weixin":
                            list.Add(MenuHelper.CreateItem(MenuTypeEnum.PicWexinPhoto, item.MenuName.Length > 4 ? item.MenuName.Substring(0, 4) : item.MenuName, "5"));
                            break;
                        case "location_select":
                            list.Add(MenuHelper.CreateItem(MenuTypeEnum.LocationSelect, item.MenuName.Length > 4 ? item.MenuName.Substring(0, 4) : item.MenuName, "6"));
                            break;
                        // A Type not listed here silently adds no button.
                        default:
                            break;
                    }
                }
                else
                {
                    // The container uses the parent's full MenuName; only the child names are
                    // truncated.
                    var clientManager = MenuHelper.CreateContainer(item.MenuName);
                    foreach (var itm1 in cmList)
                    {
                        url = string.Empty;
                        switch (itm1.Type)
                        {
                            case "click":
                                // Child names are cut to seven characters.
                                clientManager.Add(MenuHelper.CreateItem(MenuTypeEnum.KeyClick, itm1.MenuName.Length > 7 ? itm1.MenuName.Substring(0, 7) : itm1.MenuName, itm1.MenuKey));
                                break;
                            case "view":
                                // Same relative-URL rule as the top level, but the OAuth entry
                                // receives WeChatAppID set to AuthorizerAppID instead of
                                // WeChatCompID.
                                if (itm1.MenuUrl.IndexOf("https://") == -1 && itm1.MenuUrl.IndexOf("http://") == -1 && itm1.MenuUrl.IndexOf("action") >= 0)
                                {
                                    if (_WorkContext.ServiceType == "0")
                                    {
                                        url = Configs.AppSettingsValue("WeChatDomain", "") + "/ThirdOAuth2/SubscriptionNumberAuthorize?WeChatAppID=" + _WorkContext.AuthorizerAppID + "&" + itm1.MenuUrl;
                                    }
                                    else
                                    {
                                        url = Configs.AppSettingsValue("WeChatDomain", "") + "/ThirdOAuth2/Authorize?WeChatAppID=" + _WorkContext.AuthorizerAppID + "&" + itm1.MenuUrl;
                                    }
                                }
                                else
                                {
                                    url = itm1.MenuUrl;
                                }
                                clientManager.Add(MenuHelper.CreateItem(MenuTypeEnum.ScanPrompt, itm1.MenuName.Length > 7 ? itm1.MenuName.Substring(0, 7) : itm1.MenuName, url));
                                break;
                            case "miniprogram":
                                // A child of type miniprogram must have both a page path and an
                                // AppID; if either is missing, the whole publish stops with code
                                // 150401 and a message naming the missing field.
                                if (string.IsNullOrEmpty(itm1.MiniprogramPagepath))
                                {
                                    return new ToResultJson(0, "150401", "菜单跳转小程序地址不能为空");
                                }
                                if (string.IsNullOrEmpty(itm1.MiniprogramAppID))
                                {
                                    return new ToResultJson(0, "150401", "菜单跳转小程序AppID不能为空");
                                }
                                if (itm1.MenuUrl.IndexOf("https://") == -1 && itm1.MenuUrl.IndexOf("http://") == -1) 
                                {
                                    if (itm1.MenuUrl.IndexOf("WeChart") >= 0)
                                    {
                                        url = Configs.AppSettingsValue("WeChatDomain", "") + itm1.MenuUrl + "?WeChatAppID=" + _WorkContext.AuthorizerAppID + "&CompID=" + _WorkContext.CompID.ToString();
                                    }
                                    else
                                    {
                                        url = itm1.MenuUrl;
                                    }
                                } 
                                else
                                {
                                    url = itm1.MenuUrl;
                                }
                                
                                clientManager.Add(MenuHelper.CreateItemByMiniprogramProgram(MenuTypeEnum.MiniprogramProgram, itm1.MenuName.Length > 7 ? itm1.MenuName.Substring(0, 7) : itm1.MenuName, url, itm1.MiniprogramAppID, itm1.MiniprogramPagepath));
                                break;
                            case "tel":
                                url = Configs.AppSettingsValue("WeChatDomain", "") + "/CallNumber.html?WeChatAppID=" + _WorkContext.AuthorizerAppID + "&CompID=" + _WorkContext.CompID.ToString() + "&Tel=" + itm1.MenuKey;
                                clientManager.Add(MenuHelper.CreateItem(MenuTypeEnum.ScanPrompt, itm1.MenuName.Length > 7 ? itm1.MenuName.Substring(0, 7) : itm1.MenuName, url));
                                break;
                            case "GPS":
                                var pointList = itm1.MenuKey.Split(',');
                                url = "https://uri.amap.com/navigation?from=&to=" + itm1.MenuKey + ",endpoint&mode=car&policy=1&src=mypage&callnative=0&platform=mobile";
                                clientManager.Add(MenuHelper.CreateItem(MenuTypeEnum.ScanPrompt, itm1.MenuName.Length > 7 ? itm1.MenuName.Substring(0, 7) : itm1.MenuName, url));
                                break;
                            case "scancode_push":
                                clientManager.Add(MenuHelper.CreateItem(MenuTypeEnum.ScanCodePush, itm1.MenuName.Length > 7 ? itm1.MenuName.Substring(0, 7) : itm1.MenuName, "1"));
                                break;
                            case "scancode_waitmsg":
                                clientManager.Add(MenuHelper.CreateItem(MenuTypeEnum.ScanCodeWaitMsg, itm1.MenuName.Length > 7 ? itm1.MenuName.Substring(0, 7) : itm1.MenuName, "2"));
                                break;
                            case "pic_sysphoto":
                                clientManager.Add(MenuHelper.CreateItem(MenuTypeEnum.PicSysPhoto, itm1.MenuName.Length > 7 ? itm1.MenuName.Substring(0, 7) : itm1.MenuName, "3"));
                                break;
                            case "pic_photo_or_album":
                                clientManager.Add(MenuHelper.CreateItem(MenuTypeEnum.PicPhotoOrAlbum, itm1.MenuName.Length > 7 ? itm1.MenuName.Substring(0, 7) : itm1.MenuName, "4"));
                                break;
                            case "pic_weixin":
                                clientManager.Add(MenuHelper.CreateItem(MenuTypeEnum.PicWexinPhoto, itm1.MenuName.Length > 7 ? itm1.MenuName.Substring(0, 7) : itm1.MenuName, "5"));
                                break;
                            case "location_select":
                                clientManager.Add(MenuHelper.CreateItem(MenuTypeEnum.LocationSelect, itm1.MenuName.Length > 7 ? itm1.MenuName.Substring(0, 7) : itm1.MenuName, "6"));
                                break;
                            default:
                                break;
                        }
                    }
                    // The container is added even if none of its children matched a known Type.
                    list.Add(clientManager);
                }
            }
            #endregion

            // The assembled list is sent under OriginalAppID, not AuthorizerAppID.
            var success = MenuHelper.Create(_WorkContext.OriginalAppID, list);
            // Status is 1 only when errmsg is exactly "ok"; the message text is chosen by
            // IsSuccess and, on failure, appends the result's ToString.
            model.status = success.errmsg == "ok" ? 1 : 0;
            model.msg = string.Format("创建菜单{0}。{1}", success.IsSuccess ? "成功" : "失败", success.IsSuccess ? "" : success.ToString());

            return model;
        }
        #endregion

        #region 缓存处理
        /// <summary>
        /// 自定菜单
        /// </summary>
        /// <returns></returns>
        public List<WxCustomMenu> GetCacheList()
        {
            // The key is the lower-cased CompCode plus ":WxCustomMenu:All"; for example, CompCode
            // "ABC" gives "abc:WxCustomMenu:All". GetList is passed as the loader for when the key
            // is absent.
            return LuckCache.CacheInstance.Get(string.Format("{0}:WxCustomMenu:All", _WorkContext.CompCode.ToLower()), () => GetList());
        }

        /// <summary>
        /// 删除缓存
        /// </summary>
        public void RemoveCacheList()
        {
            // Uses the same key format as GetCacheList; the two must change together, or cached
            // menus will not be cleared.
            LuckCache.CacheInstance.Remove(string.Format("{0}:WxCustomMenu:All", _WorkContext.CompCode.ToLower()));
        }

        /// <summary>
        /// 返回所有数据的List
        /// </summary>
        private List<WxCustomMenu> GetList()
        {
            // Loads every menu row of the current company; GetWxCustomMenuList applies the
            // ordering.
            return _wx_custom_menuRepository.Get(p => p.CompID == _WorkContext.CompID, null, false);
        }
        #endregion
    }
}
