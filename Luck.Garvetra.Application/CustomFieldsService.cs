/*
 * Manages one company's custom field definitions. It lists and pages them, adds, edits and deletes
 * them, and switches their required and enabled flags. Every read goes through GetAllList, which
 * keeps only rows whose CompID is the current company's and, by default, drops rows with IsDelete
 * set. Each write method loads the entity through that query, takes a deep copy for the log,
 * changes the entity and stages an update, then commits the shared unit of work once. CreateLog
 * records the outcome of that commit, and RemoveCacheList runs only after a successful one.
 * GetCustomFields and PageList return DTOs, can overwrite flags from
 * ConfigureManager.SystemFields, and can add rows that are not stored in the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Data;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Garvetra.Data.Enums;
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 自定义字段服务类
    /// </summary>
    public class CustomFieldsService : ServiceBase
    {
        /// <summary>
        /// Built over the unit of work's write and read contexts, so its staged changes are saved
        /// only when _UnitOfWork.Commit runs.
        /// </summary>
        private readonly ICustomFieldsRepository _CustomFieldsRepository;
        private readonly IWxMemRegConfigRepository _wx_member_register_configRepository;

        /// <summary>
        /// Created from the read connection string with the MySql database type.
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperHelper;

        /// <summary>
        /// 自定义字段构造函数
        /// </summary>
        /// <param name="_WorkContext"></param>
        public CustomFieldsService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            _CustomFieldsRepository = new Domain.Repository.CustomFieldsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);


            _GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString);

            // Shares _UnitOfWork.Context with the custom fields repository, so a single Commit in
            // Update saves the field and its linked registration config together.
            _wx_member_register_configRepository = new Domain.Repository.WxMemRegConfigRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// 对我提醒
        /// </summary>
        /// <returns></returns>

        public List<BaseKeyVal> BaseSelect2Remind()
        {
            List<BaseKeyVal> list = new List<BaseKeyVal>();
            // Keeps only enabled custom fields with Type 1 and FieldType 3, in GetAllList's
            // Sort-then-Id order. The list comes back empty when none match.
            List<CustomFields> data = this.GetAllList().Where(x => x.FieldType == 3 && x.Type == 1 && x.IsCustom == 1 && x.IsUsed == 1).ToList();
            foreach (CustomFields var in data)
            {
                list.Add(new BaseKeyVal() { key = var.FieldName, val = var.Id });
            }
            return list;
        }

        /// <summary>
        /// 设置必填
        /// </summary>
        /// <param name="id"></param>
        /// <param name="required"></param>
        /// <returns></returns>
        public ToResultJson SetRequired(string id, bool required)
        {
            // The lookup goes through GetAllList, so deleted fields and other companies' fields
            // are reported as not existing.
            var info = this.GetAllList().FirstOrDefault(p => p.Id == id);
            if (info == null)
            {
                return new ToResultJson(0, "000000", "该自定义字段不存在");
            }

            // This check runs before anything is changed, so a rejected call leaves the entity and
            // the log untouched.
            if (info.CanSetRequired == (byte)0)
            {
                return new ToResultJson() { status = 0, code = "000000", msg = "该属性不允许修改必填状态" };
            }


            // The snapshot is taken before the changes below, so CreateLog gets both the before
            // and the after state.
            var info_copy = info.DeepCopyByReflect();
            if (required)
            {
                // Making a field required also enables it. Clearing the required flag leaves
                // IsUsed as it was.
                info.IsRequired = 1;
                info.IsUsed = 1;
            }
            else
            {
                info.IsRequired = 0;
            }

            info.Modify(_WorkContext.User);
            _CustomFieldsRepository.Update(info);

            // The commit result becomes 1 or 0, so one value drives both the log status byte and
            // the success branch.
            var result = _UnitOfWork.Commit() ? 1 : 0;
            // The log entry is written whether or not the commit succeeded. The status byte tells
            // the two cases apart.
            CreateLog(info_copy, info, ActionsType.Edit, I18n.T("自定义字段"), $"{((info.IsCustom == (byte)1) ? "自定义" : "系统")}字段【{info.FieldName}】设置{((required) ? "必填" : "不必填")}", (byte)result);
            if (result == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            // A failed commit returns code "009902" with status 0, and the cache is not reset.
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 设置启用/禁用
        /// </summary>
        /// <param name="id"></param>
        /// <param name="isUsed"></param>
        /// <returns></returns>
        public ToResultJson SetUsed(string id, bool isUsed)
        {
            var info = this.GetAllList().FirstOrDefault(p => p.Id == id);
            if (info == null)
            {
                return new ToResultJson(0, "000000", "该自定义字段不存在");
            }
            // In SetUsed the copy is taken before the CanSetUsed check. The rejection path returns
            // without using it.
            var info_copy = info.DeepCopyByReflect();
            if (info.CanSetUsed == (byte)0)
            {
                return new ToResultJson() { status = 0, code = "000000", msg = "该属性不允许修改启用状态" };
            }

            if (isUsed)
            {
                info.IsUsed = 1;
            }
            else
            {
                // Disabling a field clears IsRequired only when the field allows its required flag
                // to be changed. For example, a field with CanSetRequired 0 and IsRequired 1 stays
                // required while disabled.
                if (info.CanSetRequired == (byte)1)
                {
                    info.IsRequired = 0;
                }
                info.IsUsed = 0;
            }
            info.Modify(_WorkContext.User);
            _CustomFieldsRepository.Update(info);


            var result = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(info_copy, info, ActionsType.Edit, I18n.T("自定义字段"), $"{((info.IsCustom == (byte)1) ? "自定义" : "系统")}字段【{info.FieldName}】设置{((isUsed) ? "启用" : "禁用")}", (byte)result);
            if (result == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 添加（初始化系统字段 示例：CardConsumeCustomFields/Detail/NpcStockDetailCustomFields）
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson AddAll(CustomFields model)
        {
            // The Id is assigned before the existence check and is simply dropped if the method
            // returns early.
            model.Id = IdWorker.Current.nextId(false);
            // Looks for any Type 3 field with FieldValue "Price" in the model's CompID, whatever
            // the model itself holds. If one exists, the method reports success (status 1) without
            // inserting, committing or logging.
            if (_CustomFieldsRepository.Contains(k => k.Type == 3 && k.FieldValue == "Price" && k.CompID == model.CompID))
            {
                return new ToResultJson(1, "000000");
            }

            _CustomFieldsRepository.Create(model);

            var result = _UnitOfWork.Commit() ? 1 : 0;
            if (result == 1)
            {
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson Add(CustomFieldsInputDto model)
        {
            // Names must be unique within a Type among the company's non-deleted fields. The
            // comparison is exact, with no trimming.
            if (this.GetAllList().Any(p => p.Type == model.Type && p.FieldName == model.FieldName))
            {
                return new ToResultJson(0, "000000", "字段名称已存在");
            }
            CustomFields info = new CustomFields();
            // InjectFrom copies the properties whose names match. The lines after it override the
            // flags, FieldValue, Id and CompID.
            info.InjectFrom(model);
            info.CanSetRequired = 1;    //默认可设置必填
            info.CanSetUsed = 1;    //默认可设置启用
            // Only FieldType 4 keeps the submitted FieldValue. Every other type is stored with an
            // empty FieldValue.
            if (model.FieldType == 4)
            {
                info.FieldValue = model.FieldValue;
            }
            else
            {
                info.FieldValue = "";
            }

            info.Id = IdWorker.Current.nextId(false);
            // CompID comes from the work context, not the DTO, so a new field always belongs to
            // the caller's company.
            info.CompID = _WorkContext.CompID;
            info.Create(_WorkContext.User);
            _CustomFieldsRepository.Create(info);

            var result = _UnitOfWork.Commit() ? 1 : 0;
            // For an add, the input DTO is passed as the first log argument and null as the
            // second. Delete passes them the other way round.
            CreateLog(model, null, ActionsType.Add, I18n.T("自定义字段"), $"新增字段【{model.FieldName}】", (byte)result);
            if (result == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 编辑
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson Update(CustomFieldsInputDto model)
        {
            var info = this.GetAllList().FirstOrDefault(p => p.Id == model.Id);
            if (info == null)
            {
                return new ToResultJson(0, "000000", "该自定义字段不存在");
            }
            // Excludes the record being edited, so saving it with its own unchanged name passes.
            // The Type used here is the one in the DTO.
            if (this.GetAllList().Any(p => p.Type == model.Type && p.Id != model.Id && p.FieldName == model.FieldName))
            {
                return new ToResultJson(0, "000000", "该自定义字段名称已存在");
            }


            var info_copy = info.DeepCopyByReflect();
            info.FieldName = model.FieldName;
            // Uses the stored FieldType, not the DTO's. Update never assigns FieldType, so the
            // type cannot change through this method.
            if (info.FieldType == 4)
            {
                info.FieldValue = model.FieldValue;
            }
            else
            {
                info.FieldValue = "";
            }

            // Both flags are copied straight from the DTO. CanSetRequired and CanSetUsed, which
            // SetRequired and SetUsed check, are not consulted here.
            info.IsRequired = model.IsRequired;
            info.IsUsed = model.IsUsed;
            info.Modify(_WorkContext.User);
            _CustomFieldsRepository.Update(info);

            // For Type 1 custom fields, copies the new name into the linked member-registration
            // config item. This is skipped when no config is found or its Id is blank.
            if (info.Type == 1 && info.IsCustom == 1)
            {
                var wx_member_register_config = _wx_member_register_configRepository.Find(p => p.CompID == _WorkContext.CompID && p.CustomfieldId == info.Id);
                if (wx_member_register_config != null && !string.IsNullOrWhiteSpace(wx_member_register_config.Id))
                {
                    wx_member_register_config.ItemName = info.FieldName;
                    _wx_member_register_configRepository.Update(wx_member_register_config);
                }
            }


            // One commit saves the field update and, if it was staged, the registration config
            // update.
            var result = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(info_copy, info, ActionsType.Edit, I18n.T("自定义字段"), $"修改字段【{model.FieldName}】", (byte)result);
            if (result == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public ToResultJson Delete(string ID)
        {
            var info = this.GetAllList().FirstOrDefault(p => p.Id == ID);
            if (info == null)
            {
                return new ToResultJson(0, "000000", "该自定义字段不存在");
            }

            // The entity is marked through Remove and saved with Update rather than a repository
            // delete. GetAllList's default filter then hides it if IsDelete becomes set.
            info.Remove(_WorkContext.User);
            _CustomFieldsRepository.Update(info);


            var result = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, info, ActionsType.Delete, I18n.T("自定义字段"), $"删除字段【{info.FieldName}】", (byte)result);
            if (result == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }
        /// <summary>
        /// 获取自定义字段
        /// </summary>
        /// <param name="customType"></param>
        /// <param name="isCustom"></param>
        /// <param name="isUsed"></param>
        /// <returns></returns>
        public List<CustomFieldsOutputDto> GetCustomFields(CustomTypeEnum customType, bool isCustom = true, bool isUsed = true)
        {
            var ret = this.GetAllList();
            // A customType of 0 or less skips the type filter, so fields of every type are
            // returned.
            if ((int)customType > 0)
            {
                ret = ret.Where(x => x.Type == (int)customType);
            }
            bool isAdd = false;
            if (customType == CustomTypeEnum.Member)
            {
                // Checks the unfiltered company list, ignoring isCustom and isUsed. When there is
                // no Type 1 "CardMoney" field, a built-in row is added later.
                if (!this.GetAllList().Any(p => p.FieldValue == "CardMoney" && p.Type == 1))
                {
                    isAdd = true;
                }
            }
            //自定义字段
            if (isCustom)
            {
                ret = ret.Where(x => x.IsCustom == (byte)1);
            }
            //启用字段
            if (isUsed)
            {
                ret = ret.Where(x => x.IsUsed == (byte)1);
            }
            List<CustomFieldsOutputDto> outputDTOList = ret.Select(p => new CustomFieldsOutputDto
            {
                Id = p.Id,
                CanSetUsed = p.CanSetUsed,
                CanSetRequired = p.CanSetRequired,
                IsRequired = p.IsRequired,
                IsUsed = p.IsUsed,
                IsCustom = p.IsCustom,
                Type = p.Type,
                FieldName = p.FieldName,
                FieldType = p.FieldType,
                FieldValue = p.FieldValue
            }).ToList();
            // This row is added after filtering, so it appears even with isCustom true. For
            // example, GetCustomFields(Member) with no stored CardMoney row returns the enabled
            // custom fields plus this system row. The row is required, cannot be toggled and gets
            // a new Id on each call.
            if (isAdd)
            {
                outputDTOList.Add(new CustomFieldsOutputDto()
                {
                    Id = IdWorker.Current.nextId(false),
                    CanSetUsed = (byte)0,
                    CanSetRequired = (byte)0,
                    IsRequired = (byte)1,
                    IsUsed = (byte)1,
                    IsCustom = (byte)0,
                    Type = (byte)1,
                    FieldName = "售卡工本费",
                    FieldType = (byte)1,
                    FieldValue = "CardMoney"
                });
            }
            // Overwrites CanSetUsed, CanSetRequired and IsRequired on each DTO whose FieldValue
            // and Type match a configured module. If several modules match, the last one wins.
            // Nothing changes when SystemFields is null.
            if (customType == CustomTypeEnum.Goods || customType == CustomTypeEnum.Member)
            {
                CustomFieldsConfig systemFields = ConfigureManager.SystemFields;
                if (systemFields != null)
                {
                    foreach (CustomFieldsOutputDto outputDTO in outputDTOList)
                    {
                        foreach (SystemField module in systemFields.modules)
                        {
                            if ((outputDTO.FieldValue == module.code) && module.type == (int)customType)
                            {
                                outputDTO.CanSetUsed = (byte)module.canused;
                                outputDTO.CanSetRequired = (byte)module.canrequired;
                                outputDTO.IsRequired = module.required;
                            }
                        }
                    }
                }
            }
            List<CustomFieldsOutputDto> discount_outputDTOList = new List<CustomFieldsOutputDto>();
            // For Goods, the list is rebuilt with a "规格" row (Type 2, FieldValue "SpecsName")
            // placed right after every row named "商品分类". Its Id is new on every call, so it cannot
            // be looked up later.
            if (customType == CustomTypeEnum.Goods)
            {
                foreach (CustomFieldsOutputDto outputDTO in outputDTOList)
                {
                    discount_outputDTOList.Add(outputDTO);
                    if (outputDTO.FieldName == "商品分类")
                    {
                        discount_outputDTOList.Add(new CustomFieldsOutputDto()
                        {
                            Id = IdWorker.Current.nextId(false),
                            CanSetUsed = (byte)0,
                            CanSetRequired = (byte)0,
                            IsRequired = (byte)0,
                            IsUsed = (byte)1,
                            IsCustom = (byte)0,
                            Type = (byte)2,
                            FieldName = "规格",
                            FieldType = (byte)1,
                            FieldValue = "SpecsName"
                        });
                    }
                }
                return discount_outputDTOList;
            }
            return outputDTOList;
        }

        /// <summary>
        /// 根据ID获取
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public CustomFieldsOutputDto GetByID(string id)
        {
            //获取自定义字段
            var info = this.GetAllList().FirstOrDefault(p => p.Id == id);
            // Returns an empty DTO, not null, when no field matches the id.
            CustomFieldsOutputDto outputDTO = new CustomFieldsOutputDto();
            if (info != null)
            {
                outputDTO.InjectFrom(info);
            }
            return outputDTO;
        }

        /// <summary>
        /// 自定义字段分页
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="records"></param>
        /// <param name="cs"></param>
        /// <returns></returns>
        public List<CustomFieldsOutputDto> PageList(int page, int rows, out int records, CustomFieldsQueryDto cs)
        {
            CustomFieldsConfig systemFields = ConfigureManager.SystemFields;


            var vlist = this.GetAllList().Where(p => p.IsDelete == (byte)0);

            if (cs.Type > 0)
            {
                vlist = vlist.Where(p => p.Type == cs.Type);
            }

            if (cs.FieldType > 0)
            {
                vlist = vlist.Where(p => p.FieldType == cs.FieldType);
            }

            if (!string.IsNullOrEmpty(cs.FieldName))
            {
                vlist = vlist.Where(p => p.FieldName.Contains(cs.FieldName));
            }

            // IsCustom above 0 selects custom fields ordered by Id descending. Otherwise system
            // fields are ordered by Id ascending. Either ordering replaces GetAllList's Sort
            // ordering.
            if (cs.IsCustom > 0)
            {
                vlist = vlist.Where(p => p.IsCustom == (byte)1);
                vlist = vlist.OrderByDescending(p => p.Id);
            }
            else
            {
                vlist = vlist.Where(p => p.IsCustom == (byte)0);
                vlist = vlist.OrderBy(p => p.Id);
            }

            // Counted before paging, so records is the filtered total. For example, page 2 with
            // rows 10 skips 10 and takes the next 10, while records still counts all matches.
            records = vlist.Count();
            //转DTO并分页
            List<CustomFieldsOutputDto> lst = vlist.Skip((page - 1) * rows).Take(rows).Select(p => new CustomFieldsOutputDto
            {
                Id = p.Id,
                CanSetUsed = p.CanSetUsed,
                CanSetRequired = p.CanSetRequired,
                IsRequired = p.IsRequired,
                IsUsed = p.IsUsed,
                IsCustom = p.IsCustom,
                Type = p.Type,
                FieldName = p.FieldName,
                FieldType = p.FieldType,
                FieldValue = p.FieldValue
            }).ToList();
            // Unlike GetCustomFields, the config overlay here reaches only Type 2 and Type 3
            // items. Type 1 fields keep their stored flags.
            if (systemFields != null)
            {
                foreach (SystemField module in systemFields.modules)
                {
                    foreach (CustomFieldsOutputDto item in lst)
                    {
                        //只有商品字段和订单字段可设置
                        if (item.Type == 2 || item.Type == 3)
                        {
                            //如果字段值相同且类型相同，则更新字段属性
                            if (item.FieldValue == module.code && item.Type == module.type)
                            {
                                item.CanSetUsed = (byte)module.canused;
                                item.CanSetRequired = (byte)module.canrequired;
                                item.IsRequired = module.required;
                            }
                        }
                    }
                }
            }

            return lst;
        }

        /// <summary>
        /// 生成系统字段更新字段Html
        /// </summary>
        /// <returns></returns>
        public string CreateSysFieldsHtml()
        {
            #region 生成HTML


            StringBuilder html = new StringBuilder();




            #endregion

            return html.ToString();
        }

        /// <summary>
        /// 生成更新字段Html
        /// </summary>
        /// <returns></returns>
        public string CreateCustomFieldsHtml(List<CustomFieldsOutputDto> fields)
        {
            #region 生成HTML


            StringBuilder html = new StringBuilder();



            #endregion

            return html.ToString();
        }

        #region Order 获取所有数据列表
        /// <summary>
        /// Returns an IQueryable, so each call builds a new query. includeDelete true returns all
        /// of the company's rows unordered. The default drops rows with IsDelete set and orders by
        /// Sort, then by Id.
        /// </summary>
        public IQueryable<CustomFields> GetAllList(bool includeDelete = false)
        {
            if (includeDelete)
            {
                return _CustomFieldsRepository.GetAll(true).Where(p => p.CompID == _WorkContext.CompID);
            }

            else
            {
                return _CustomFieldsRepository.GetAll(true).Where(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0).OrderBy(o => o.Sort).ThenBy(o => o.Id);
            }
        }
        /// <summary>
        /// 重置缓存
        /// </summary>
        /// <returns></returns>
        public void RemoveCacheList()
        {
        }

        /// <summary>
        /// 验证字段名称是否重复
        /// </summary>
        /// <returns></returns>
        private bool ExistsCustomField(string id, string vFieldName)
        {
            bool v = false;
            // An id of "0" or empty counts as a new record, so any field with the same name
            // conflicts. Otherwise the record with that id is excluded. The given name is trimmed
            // but stored names are not, and the check is not limited to one Type.
            if (id == "0" || string.IsNullOrEmpty(id)) //新增
            {
                v = this.GetAllList().FirstOrDefault(p => p.FieldName == vFieldName.Trim()) != null;
            }
            else //编辑
            {
                v = this.GetAllList().FirstOrDefault(p => p.FieldName == vFieldName.Trim() && p.Id != id) != null;
            }
            return v;
        }
        #endregion

        #region private 从缓存或数据库取得数据
        private List<CustomFields> GetCacheList()
        {
            // The key is the company code in lower case followed by ":AllCustomFields:All", so
            // "ABC" gives "abc:AllCustomFields:All". GetList runs as the loader when the key is
            // not found.
            return LuckCache.CacheInstance.Get<List<CustomFields>>($"{_WorkContext.CompCode.ToLower()}:AllCustomFields:All", () =>
            {
                return GetList();
            });
        }
        private List<CustomFields> GetList()
        {
            // Filters only by CompID, so unlike GetAllList's default the result includes deleted
            // rows.
            return _CustomFieldsRepository.Get(p => p.CompID == _WorkContext.CompID);
        }
        #endregion
    }

}
