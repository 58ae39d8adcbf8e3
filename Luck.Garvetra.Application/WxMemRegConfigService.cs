/*
 * Stores each company's member registration field settings and keeps a per-company cached copy of
 * them. Reads come from the cache through GetCacheList, which loads from the repository on a miss.
 * GetWxMemItemSetByReg instead queries MySQL directly to join in custom field values. Saving
 * replaces every row for the company, clears the cache, and then, when the company has a card
 * package, sends the required and optional field flags to the card activation form. Every write
 * path must call RemoveCacheList, or readers keep the old list.
 */
using Luck.Common.Core;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Luck.Server.Application;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Weixin.DTO;
using Luck.Weixin.Application;
using Luck.Garvetra.DTO.WeChat;

namespace Luck.Garvetra.Application
{
    /// <summary>
    ///  会员注册配置功能服务类
    /// </summary>
    public class WxMemRegConfigService : ServiceBase
    {
        /// <summary>
        /// Repository for wx_member_register_config rows, used for the entity-based reads and for
        /// the delete-then-create save.
        /// </summary>
        private readonly IWxMemRegConfigRepository _wx_member_register_configRepository;
        /// <summary>
        /// Dapper helper for the raw SQL in GetWxMemItemSetByReg and UpdateRegisterType.
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperHelper;
        /// <summary>
        /// 构造函数
        /// </summary>
        public WxMemRegConfigService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // Bound to the unit of work's write and read contexts, so Create and Delete are staged
            // until _UnitOfWork.Commit runs.
            this._wx_member_register_configRepository = new WxMemRegConfigRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // Built on the read connection string, so queries made through it bypass the cache.
            _GarvetraDapperHelper = new GarvetraDapperHelper(Luck.Common.Core.DatabaseType.MySql, _WorkContext.ReadConnectString);
        }
        /// <summary>
        /// 读取会员注册配置字段
        /// </summary>
        /// <returns></returns>
        public List<WxMemRegConfigOutputDto> GetWxMemItemSet()
        {
            // Served from the company's cache entry, so edits made outside this service show up
            // only after RemoveCacheList.
            var list = GetCacheList();
            // Projects only the display fields, leaving out Id, CompID and RegisterType.
            var model = list.Select(p => new WxMemRegConfigOutputDto()
            {
                IsCustomfield = p.IsCustomfield,
                CustomfieldId = p.CustomfieldId,
                ItemName = p.ItemName,
                ItemEshName = p.ItemEshName,
                IsRequired = p.IsRequired,
                ItemType = p.ItemType
            }).ToList();
            return model;
        }
        /// <summary>
        /// Reads from the database on every call rather than the cache, and adds FieldValue from
        /// the joined custom field.
        /// </summary>
        public List<WxMemRegConfigOutputDto> GetWxMemItemSetByReg()
        {
            // LEFT JOIN keeps built-in rows (IsCustomfield=0) with a null FieldValue; custom rows
            // pass only when their field is not deleted and has IsCustom=1.
            var model = _GarvetraDapperHelper.Instance.Get<WxMemRegConfigOutputDto>($"select a.*,b.FieldValue from wx_member_register_config a LEFT JOIN tbl_custom_fields b ON a.CustomfieldId=b.Id where a.CompID={_WorkContext.CompID} and (a.IsCustomfield=0 or (b.IsDelete=0 and a.IsCustomfield=1 and b.IsCustom = 1))");
            return model.ToList();
        }
        /// <summary>
        /// 保存会员注册配置字段信息
        /// </summary>
        public ToResultJson AddWxMemItemSet(List<WxMemRegConfigInputDto> infos)
        {
            // Status starts at 0, so any path that skips the commit returns failure.
            ToResultJson result = new ToResultJson(0, "");
            //第一步先删除记录 再添加记录
            this._wx_member_register_configRepository.Delete(p => p.CompID == this._WorkContext.CompID);
            // With a null list the staged delete is never committed, status stays 0, and the
            // failure branch runs.
            if (infos != null)
            {
                foreach (var infoDto in infos)
                {
                    var info = new WxMemRegConfig();
                    // Copies matching properties from the DTO; Id and CompID are then overwritten
                    // so the caller cannot set them.
                    info.InjectFrom(infoDto);
                    info.Id = IdWorker.Current.nextId();
                    info.CompID = this._WorkContext.CompID;
                    this._wx_member_register_configRepository.Create(info);
                }
                // A single commit applies the delete and all creates together.
                result.status = this._UnitOfWork.Commit() ? 1 : 0;
            }
            if (result.status==1)
            {
                // Clears the cache so that the GetCacheList calls below reload the rows that were
                // just saved.
                this.RemoveCacheList();
                // Looks up the company's card package; without one, the card form sync is skipped
                // and the save still succeeds.
                var member = new WxCardPackageService(this._WorkContext).GetCacheList().FirstOrDefault(x => x.CompID == this._WorkContext.CompID);
                if(member != null)
                {
                    // Any exception from building or sending the forms is discarded, and the
                    // result still reports success.
                    try
                    {
                        ActivateuserformDto activateuserform1 = new ActivateuserformDto();
                        activateuserform1.common_field_id_list = new List<string>();
                        // The mobile flag is always the first required entry, whatever the saved
                        // settings say.
                        activateuserform1.common_field_id_list.Add("USER_FORM_INFO_FLAG_MOBILE");
                        // Only required items whose ItemName matches one of the six names below
                        // add a flag; any other item, including custom fields, is ignored.
                        foreach (var item in this.GetCacheList().Where(p => p.IsRequired == 1))
                        {
                            if (item.ItemName == "性别")
                            {
                                activateuserform1.common_field_id_list.Add("USER_FORM_INFO_FLAG_SEX");
                            }
                            else if (item.ItemName == "姓名")
                            {
                                activateuserform1.common_field_id_list.Add("USER_FORM_INFO_FLAG_NAME");
                            }
                            else if (item.ItemName == "生日")
                            {
                                activateuserform1.common_field_id_list.Add("USER_FORM_INFO_FLAG_BIRTHDAY");
                            }
                            else if (item.ItemName == "身份证")
                            {
                                activateuserform1.common_field_id_list.Add("USER_FORM_INFO_FLAG_IDCARD");
                            }
                            else if (item.ItemName == "邮箱")
                            {
                                activateuserform1.common_field_id_list.Add("USER_FORM_INFO_FLAG_EMAIL");
                            }
                            else if (item.ItemName == "详细地址")
                            {
                                activateuserform1.common_field_id_list.Add("USER_FORM_INFO_FLAG_LOCATION");
                            }
                        }



                        // The optional list starts empty, so mobile appears only in the required
                        // list.
                        ActivateuserformDto activateuserform2 = new ActivateuserformDto();
                        activateuserform2.common_field_id_list = new List<string>();
                        // Repeats the same name-to-flag mapping for items with IsRequired == 0;
                        // items with other IsRequired values land in neither list.
                        foreach (var item in this.GetCacheList().Where(p => p.IsRequired == 0))
                        {
                            if (item.ItemName == "性别")
                            {
                                activateuserform2.common_field_id_list.Add("USER_FORM_INFO_FLAG_SEX");
                            }
                            else if (item.ItemName == "姓名")
                            {
                                activateuserform2.common_field_id_list.Add("USER_FORM_INFO_FLAG_NAME");
                            }
                            else if (item.ItemName == "生日")
                            {
                                activateuserform2.common_field_id_list.Add("USER_FORM_INFO_FLAG_BIRTHDAY");
                            }
                            else if (item.ItemName == "身份证")
                            {
                                activateuserform2.common_field_id_list.Add("USER_FORM_INFO_FLAG_IDCARD");
                            }
                            else if (item.ItemName == "邮箱")
                            {
                                activateuserform2.common_field_id_list.Add("USER_FORM_INFO_FLAG_EMAIL");
                            }
                            else if (item.ItemName == "详细地址")
                            {
                                activateuserform2.common_field_id_list.Add("USER_FORM_INFO_FLAG_LOCATION");
                            }
                        }
                        // Drops the final character of each non-empty form string; the empty check
                        // keeps Substring from receiving a length of -1.
                        if (!string.IsNullOrEmpty(member.required_form))
                        { member.required_form = member.required_form.Substring(0, member.required_form.Length - 1); };
                        if (!string.IsNullOrEmpty(member.optional_form))
                        { member.optional_form = member.optional_form.Substring(0, member.optional_form.Length - 1); };
                        // Sends both flag lists for this card, using the company's authorizer app
                        // id.
                        WxApiHelper.Activateuserform(this._WorkContext.CompID, member.card_id, this._WorkContext.AuthorizerAppID, activateuserform1, activateuserform2);
                    }
                    catch
                    { 
                        
                    }
                    
                }
                // Clears the cache again, because the GetCacheList calls in the two loops reloaded
                // it.
                this.RemoveCacheList();
                result.msg = "保存数据成功!";
            }
            else
            {
                // Error code returned when the commit failed or the input list was null.
                result.code = "009902";
                result.msg = "保存数据失败!";
            }
            return result;
        }
        /// <summary>
        /// Uses the compID argument, not the work context's company, in the SQL, but clears the
        /// cache under the current context's CompCode.
        /// </summary>
        public ToResultJson UpdateRegisterType(int compID)
        {
            var result = new ToResultJson() { code="009902"};
            // Success means at least one row changed; when no row has RegisterType 1, status is 0
            // and the code stays 009902.
            result.status = _GarvetraDapperHelper.Instance.Update($"UPDATE wx_member_register_config SET RegisterType = 0 WHERE RegisterType = 1 AND CompID ={compID}") > 0 ? 1 : 0;
            if (result.status==1)
            {
                result.code = "000000";
                result.msg = "操作成功";
                this.RemoveCacheList();
            }
            return result;
        }
        /// <summary>
        /// 获取缓存列表
        /// </summary>
        public List<WxMemRegConfig> GetCacheList()
        {
            // The key uses the lower-cased CompCode, e.g. "ABC" becomes "abc:WxMemRegConfig:All",
            // and RemoveCacheList must build the same key.
            return LuckCache.CacheInstance.Get(string.Format("{0}:WxMemRegConfig:All", this._WorkContext.CompCode.ToLower()), () =>
            {
                // Supplies the value when the key is missing from the cache.
                return GetList();
            });
        }

        /// <summary>
        /// 清空该批次缓存
        /// </summary>
        public void RemoveCacheList()
        {
            // Removes only the current company's entry; other companies' caches are untouched.
            LuckCache.CacheInstance.Remove(string.Format("{0}:WxMemRegConfig:All", this._WorkContext.CompCode.ToLower()));
        }

        private List<WxMemRegConfig> GetList()
        {
            // Filters by the work context's CompID, which matches the company that the cache key
            // was built from.
            return this._wx_member_register_configRepository.Get(p => p.CompID == this._WorkContext.CompID).ToList();
        }
    }
}
