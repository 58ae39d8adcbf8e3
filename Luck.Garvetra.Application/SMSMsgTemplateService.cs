/*
 * Manages a company's SMS message templates: creating, editing, deleting, enabling and querying
 * them, with a cached per-company list as the read source. Each write method checks that cached
 * list, changes the entity through the repository and calls _UnitOfWork.Commit. Only when the
 * commit succeeds does it clear the cache and write a log; a failed commit is logged with status
 * 0. The paged query can also insert system templates taken from an XML config file and from
 * ConfigureManager, then hides templates for modules the company has not bought. Saving a system
 * template also writes pending approval rows to the manage-center table through a Dapper helper.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 短信模板管理
    /// </summary>
    public class SMSMsgTemplateService : ServiceBase
    {
        private readonly ISMSMsgTemplateRepository _SMSMsgTemplateRepository;
        private GarvetraDapperHelper _GarvetraDapperHelper;
        private Server.Domain.ServerDapperHelper _WelrelixDapperHelper;
        private Server.Domain.ServerDapperHelper _WelrelixDapperReadHelper;

        /// <summary>
        /// 构造函数
        /// </summary>
        public SMSMsgTemplateService(Server.Application.ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            // The repository gets both the write and the read context of _UnitOfWork, so its
            // Create, Update and Delete calls below are saved by the following _UnitOfWork.Commit,
            // and the methods judge success by that call's result.
            _SMSMsgTemplateRepository = new SMSMsgTemplateRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GarvetraDapperHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql, _WorkContext.ReadConnectString);
            // Both helpers point at the manage-center database, one with its write connection
            // string and one with its read connection string; Update uses the write helper to
            // delete and add approval rows outside _UnitOfWork.
            _WelrelixDapperHelper = new Server.Domain.ServerDapperHelper(Common.Core.DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterConnStr);
            _WelrelixDapperReadHelper = new Server.Domain.ServerDapperHelper(Common.Core.DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterReadConnStr);
        }

        #region 新增

        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson Add(SMSMsgTemplateInputDto model)
        {
            // System-type templates cannot be created here; the paged GetList adds them from
            // configuration.
            if (model.TempType == (byte)SMSTemplateTypeEnum.System)
                return new ToResultJson(0, "160101");//请使用其他的类型

            // The name check runs against the cached list, which already holds only this company's
            // rows, so a name used by another company does not block the insert.
            var list = GetCacheList();
            if (list.Any(p => p.CompID == _WorkContext.CompID && p.TempName == model.TempName))
                return new ToResultJson(0, "160102");//模板名称已经存在

            var newData = new SMSMsgTemplate();
            // InjectFrom copies the DTO properties that match by name; Id, creator and CompID are
            // set after it, so values in the DTO cannot override them.
            newData.InjectFrom(model);
            newData.Id = IdWorker.Current.nextId();
            newData.Create(_WorkContext.User);
            newData.CompID = _WorkContext.CompID;
            _SMSMsgTemplateRepository.Create(newData);

            var result = new ToResultJson();
            // A true commit becomes status 1 and false becomes 0; that number is passed as the
            // byte status of the failure log.
            var effect = _UnitOfWork.Commit() ? 1 : 0;
            result.status = effect;
            if (effect == 1)
            {
                // The cache is removed only after a successful commit, so the next GetCacheList
                // reloads from the repository and sees the new row.
                RemoveCacheList();

                CreateLog(null, model, ActionsType.AddData, I18n.T("短信模板新增", "zh_CN"));

                return new ToResultJson(1);
            }
            else
            {
                CreateLog(model, null, ActionsType.AddData, I18n.T("短信模板新增", "zh_CN"), "", (byte)result.status);
                return new ToResultJson(0, "009902");
            }
        }
        #endregion

        #region 修改

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson Update(SMSMsgTemplateInputDto model)
        {
            var data = GetCacheList().FirstOrDefault(p => p.Id == model.Id);
            if (data == null)
                return new ToResultJson(0, "160103");//需要修改的数据不存在

            // The name check leaves out the record itself, so saving a template under its current
            // name passes.
            if (GetCacheList().Any(p => p.CompID == _WorkContext.CompID && p.TempName == model.TempName && p.Id != model.Id))
                return new ToResultJson(0, "160104");//模板名称已经存在

            // The deep copy is taken before InjectFrom changes the cached entity, so the log gets
            // the values from before the change.
            var oldData = data.DeepCopyByReflect();
            bool isAble = false;
            // The test reads data.State before InjectFrom overwrites it. For example, if the
            // stored state is above AwaitAudit, the incoming state is AwaitAudit and IsSys is 0,
            // then isAble is true and the template is set to IsAble 1 after the copy.
            if (data.State > (byte)SMSTemplateStateEnum.AwaitAudit && model.State == (byte)SMSTemplateStateEnum.AwaitAudit
                && model.IsSys == 0)
            {
                isAble = true;
            }
            data.InjectFrom(model);
            if (isAble)
            {
                data.IsAble = 1;
            }

            //审核通过自动开启
            if (data.State == (byte)SMSTemplateStateEnum.Audited)
            {
                data.IsAble = 0;
            }

            // Line feeds and single quotes are removed from the content before it is saved and
            // before it is copied into the approval row below.
            data.TempContent = data.TempContent.Replace("\n", "").Replace("\'", "");
            _SMSMsgTemplateRepository.Update(data);

            //短信模块，有新的模板需要添加审核单
            if (data.TempType== (byte)SMSTemplateTypeEnum.System)
            {
                //先删除原来的模板
                _WelrelixDapperHelper.Instance.Delete($"DELETE FROM tbl_v8_smstemp_apply WHERE CompID={data.CompID} AND TempCode='{data.TempCode}' AND State=0");

                // A new approval row is added only when the local template ends Audited. Each such
                // save therefore replaces the earlier State 0 row with a fresh pending one.
                if(data.State== (byte)SMSTemplateStateEnum.Audited)
                {
                    var smsapply = new Server.Domain.Entities.SmsTempApply();
                    smsapply.Id = IdWorker.Current.nextId();
                    smsapply.TempCode = data.TempCode;
                    smsapply.TempKey = data.TempKey;
                    smsapply.TempName = data.TempName;
                    smsapply.TempContent = data.TempContent;
                    smsapply.State = (byte)SMSTemplateAuditStateEnum.Pending;
                    smsapply.CompID = _WorkContext.CompID;
                    smsapply.CompName = _WorkContext.CompName;
                    smsapply.CompCode = _WorkContext.CompCode;
                    // CreateTime is stored as the long form from ToLongValue, the same form the
                    // list filters compare against.
                    smsapply.CreateTime = DateTime.Now.ToLongValue();
                    smsapply.CreateUid = _WorkContext.UID;
                    _WelrelixDapperHelper.Instance.Add(smsapply, "tbl_v8_smstemp_apply");
                }
            }

            var effect = _UnitOfWork.Commit() ? 1 : 0;
            if (effect == 1)
            {
                RemoveCacheList();

                CreateLog(oldData, data, ActionsType.UpdateData, I18n.T("短信模板修改", "zh_CN"));

                return new ToResultJson(1);
            }
            else
            {
                CreateLog(oldData, data, ActionsType.UpdateData, I18n.T("短信模板修改", "zh_CN"), "", (byte)effect);
                return new ToResultJson(0, "009902");
            }
        }

        #endregion

        #region 删除

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public ToResultJson Delete(string id)
        {
            var data = GetCacheList().FirstOrDefault(p => p.Id == id);
            if (data == null)
                return new ToResultJson(0, "160103");//需要删除的数据不存在
            // System templates are refused before the repository is touched; the check uses the
            // cached entity's TempType, not anything from the caller.
            if (data.TempType == (byte)SMSTemplateTypeEnum.System)
                return new ToResultJson(0, "160105", "");//系统内置模板不允许删除

            _SMSMsgTemplateRepository.Delete(data);

            var effect = _UnitOfWork.Commit() ? 1 : 0;
            if (effect == 1)
            {
                RemoveCacheList();

                CreateLog(data, null, ActionsType.DeleteData, I18n.T("短信模板删除操作", "zh_CN"));

                return new ToResultJson(1);
            }
            else
            {
                CreateLog(data, null, ActionsType.DeleteData, I18n.T("短信模板删除操作", "zh_CN"), "", (byte)effect);
                return new ToResultJson(0, "009902");
            }
        }
        #endregion

        #region 设置模板是否可用

        /// <summary>
        /// 设置模板是否可用
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public ToResultJson SetIsAble(SMSMsgTemplateSetIsAbleDto isAbleDto)
        {
            var data = GetCacheList().FirstOrDefault(p => p.Id == isAbleDto.Id);
            if (data == null)
                return new ToResultJson(0, "160103");//需要修改的数据不存在

            //未审核或审核未通过 不允许去性启用或禁用
            if (data.State > 0)
            {
                if (data.IsAble == 1)
                {
                    data.IsAble = 0;
                    _SMSMsgTemplateRepository.Update(data);
                    _UnitOfWork.Commit();
                }

                return new ToResultJson(0, "009902", "非正常状态不可操作");
            }

            // The deep copy keeps the pre-change values for the log before IsAble is overwritten.
            var oldData = data.DeepCopyByReflect();
            data.IsAble = isAbleDto.IsAble;
            _SMSMsgTemplateRepository.Update(data);

            var effect = _UnitOfWork.Commit() ? 1 : 0;
            if (effect == 1)
            {
                RemoveCacheList();

                CreateLog(oldData, data, ActionsType.UpdateData, I18n.T("设置是否启用模板", "zh_CN"));

                return new ToResultJson(1);
            }
            else
            {
                CreateLog(oldData, data, ActionsType.UpdateData, I18n.T("设置是否启用模板", "zh_CN"), "", (byte)effect);
                return new ToResultJson(0, "009902");
            }
        }

        #endregion

        #region 获取指定Id格式化后信息

        /// <summary>
        /// 获取指定Id格式化后信息
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public SMSMsgTemplateOutputDto GetById(string Id)
        {
            // When no match is found, an empty DTO is returned instead of null.
            var data = GetCacheList().FirstOrDefault(p => p.Id == Id);

            var result = new SMSMsgTemplateOutputDto();
            if (data != null)
            {
                result.InjectFrom(data);
            }

            return result;
        }

        #endregion

        #region 获取查询条件的格式化后信息列表

        /// <summary>
        /// 获取查询条件的格式化后信息列表
        /// </summary>
        /// <param name="filterDto"></param>
        /// <returns></returns>
        public List<SMSMsgTemplateOutputDto> GetList(SMSMsgTemplateFilterDto filterDto)
        {
            List<SMSMsgTemplateOutputDto> resultList = new List<SMSMsgTemplateOutputDto>();
            var list = GetCacheList();
            // Both bounds are turned into the long form and compared inclusively with CreateTime;
            // each filter that is set narrows the list further.
            if (filterDto.BeginTime.HasValue)
                list = list.Where(p => p.CreateTime >= filterDto.BeginTime.Value.ToLongValue()).ToList();
            if (filterDto.EndTime.HasValue)
                list = list.Where(p => p.CreateTime <= filterDto.EndTime.Value.ToLongValue()).ToList();

            if (filterDto.IsAble.HasValue)
                list = list.Where(p => p.IsAble == filterDto.IsAble.Value).ToList();

            if (filterDto.TempType.HasValue)
                list = list.Where(p => p.TempType == filterDto.TempType.Value).ToList();

            if (!string.IsNullOrEmpty(filterDto.TempKey))
                list = list.Where(p => p.TempKey == filterDto.TempKey).ToList();

            // Name matching is an ordinal, case-sensitive substring match, while TempKey must
            // match exactly.
            if (!string.IsNullOrEmpty(filterDto.TempName))
                list = list.Where(p => p.TempName.Contains(filterDto.TempName)).ToList();
            resultList = list.Select(p => { var dto = new SMSMsgTemplateOutputDto(); dto.InjectFrom(p); return dto; }).ToList();

            // Rows are mapped first and then sorted newest first by CreateTime.
            return resultList.OrderByDescending(o => o.CreateTime).ToList();
        }
        #endregion

        #region 带分页获取查询条件的格式化后信息列表

        /// <summary>
        /// 带分页获取查询条件的格式化后信息列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <param name="filterDto"></param>
        /// <returns></returns>
        public List<SMSMsgTemplateOutputDto> GetList(int page, int rows, out int total, SMSMsgTemplateSearchDto filterDto)
        {
            var list = GetCacheList();

            #region 初始化模板状态默认为通过并启用的
            // A request for system templates first adds any system template that this company is
            // missing, based on the template nodes in SMSCustomTemplate.config under the
            // application base directory.
            if (filterDto.TempType == (byte)SMSTemplateTypeEnum.System)
            {
                string smsfilepath = AppDomain.CurrentDomain.BaseDirectory + "\\Configs\\SMSCustomTemplate.config";
                if (System.IO.File.Exists(smsfilepath))
                {
                    XmlDocument xmlRead = new XmlDocument();
                    xmlRead.Load(smsfilepath);
                    XmlNodeList nodes = xmlRead.SelectNodes("//templateService/templates");
                    // TempCode numbering starts at the count of existing system templates and goes
                    // up once per insert. For example, with 5 existing rows and two missing nodes,
                    // the new rows get 5 and 6.
                    var tempCode = list.Where(x => x.TempType == (byte)SMSTemplateTypeEnum.System).ToList().Count;
                    var isAdd = false;
                    foreach (XmlNode node in nodes)
                    {
                        var key = node.Attributes["code"].Value;
                        // A node counts as missing when no system template has its code attribute
                        // as TempKey.
                        if (!list.Any(x => x.TempType == (byte)SMSTemplateTypeEnum.System && x.TempKey == key))
                        {
                            //循环添加
                            var tempS = node.ChildNodes;
                            var data = new SMSMsgTemplate();
                            data.Id = IdWorker.Current.nextId();
                            data.IsAble = 1;
                            data.TempCode = tempCode;
                            // The content comes from the value attribute of the node's first
                            // child.
                            data.TempContent = tempS[0].Attributes["value"].Value;
                            data.TempKey = node.Attributes["code"].Value;
                            data.TempName = node.Attributes["name"].Value;
                            data.TempType = (byte)SMSTemplateTypeEnum.System;
                            data.IsSys = (byte)SMSTemplateIsSysEnum.Sys;
                            data.State = (byte)SMSTemplateStateEnum.AwaitAudit;
                            data.Create(_WorkContext.User);
                            data.CompID = _WorkContext.CompID;
                            _SMSMsgTemplateRepository.Create(data);

                            tempCode++;
                            isAdd = true;
                        }
                    }

                    // All inserts are committed together. The cache is then cleared and reloaded
                    // so the filters below see the new rows.
                    if (isAdd)
                    {
                        _UnitOfWork.Commit();
                        RemoveCacheList();

                        list = GetCacheList();
                    }
                }
            }
            #endregion

            #region 在线开卡续费短信
            var isAddData = false;
            // SoftModuleJson is matched as a plain substring, and this block runs for every
            // TempType filter, not only for the system one.
            if (_WorkContext.SoftModuleJson.Contains("member.manager.dcard"))
            {
                // The presence check looks only at this one key, in any type; when it is absent,
                // both templates in the block are created.
                if (!list.Any(p => p.TempKey == "HYZKXFTZ"))
                {
                    // The two new templates take TempCode values one and two above the
                    // system-template count. For example, 7 system templates give 8 and 9.
                    var tempCode = list.Where(x => x.TempType == (byte)SMSTemplateTypeEnum.System).ToList().Count;

                    var dsdata = new SMSMsgTemplate();
                    dsdata.Id = IdWorker.Current.nextId();
                    dsdata.CompID = _WorkContext.CompID;
                    dsdata.IsAble = 1;
                    dsdata.TempCode = tempCode + 1;
                    // Key, content and name come from ConfigureManager.TemplateConfig entries, not
                    // from the XML file read above.
                    dsdata.TempKey = ConfigureManager.TemplateConfig.Templates["HYZKXFZKTZ"].Code;
                    dsdata.TempContent = ConfigureManager.TemplateConfig.Templates["HYZKXFZKTZ"].Value;
                    dsdata.TempName = ConfigureManager.TemplateConfig.Templates["HYZKXFZKTZ"].Name;
                    dsdata.TempType = (byte)SMSTemplateTypeEnum.System;
                    dsdata.IsSys = (byte)SMSTemplateIsSysEnum.Sys;
                    dsdata.State = (byte)SMSTemplateStateEnum.AwaitAudit;
                    dsdata.Create(_WorkContext.User);
                    _SMSMsgTemplateRepository.Create(dsdata);

                    var dtdata = new SMSMsgTemplate();
                    dtdata.Id = IdWorker.Current.nextId();
                    dtdata.CompID = _WorkContext.CompID;
                    dtdata.IsAble = 1;
                    dtdata.TempCode = tempCode + 2;
                    dtdata.TempKey = ConfigureManager.TemplateConfig.Templates["HYZKXFTZ"].Code;
                    dtdata.TempContent = ConfigureManager.TemplateConfig.Templates["HYZKXFTZ"].Value;
                    dtdata.TempName = ConfigureManager.TemplateConfig.Templates["HYZKXFTZ"].Name;
                    dtdata.TempType = (byte)SMSTemplateTypeEnum.System;
                    dtdata.Create(_WorkContext.User);
                    _SMSMsgTemplateRepository.Create(dtdata);

                    isAddData = true;
                }
            }
            
            // As above, one commit covers both inserts, and the cache is refreshed so the new rows
            // take part in filtering and in the total.
            if (isAddData)
            {
                _UnitOfWork.Commit();
                RemoveCacheList();

                list = GetCacheList();
            }
            #endregion

            #region 筛选
            if (filterDto.IsAble.HasValue)
                list = list.Where(p => p.IsAble == filterDto.IsAble.Value).ToList();

            if (filterDto.TempType.HasValue)
                list = list.Where(p => p.TempType == filterDto.TempType.Value).ToList();
            #endregion

            #region 过滤用户未购买的模块相关短信
            // Templates tied to modules missing from SoftModuleJson are removed by TempKey, after
            // the insert steps, so rows created above can still be hidden here.
            if (!_WorkContext.SoftModuleJson.Contains("marketing.center.memremind"))
                list = list.Where(p => p.TempKey != "HYZNTX").ToList();
            if (!_WorkContext.SoftModuleJson.Contains("reservation.manager.project"))
                list = list.Where(p => p.TempKey != "YYCGTZ" && p.TempKey != "YYJJDSTZ").ToList();
            if (!_WorkContext.SoftModuleJson.Contains("member.manager.dcard"))
                list = list.Where(p => p.TempKey != "HYZKXFTZ" && p.TempKey != "HYZKXFZKTZ").ToList();
            #endregion

            // The total is counted after all filters and before paging, so it reports every
            // matching row, not only the current page.
            total = list.Count;
            //格式化模板内容 tempMode
            SmsSendHelper smsHelper = new SmsSendHelper(_WorkContext);
            // Rows are ordered by TempCode and paged as (page - 1) * rows. For example, page 3
            // with 10 rows skips 20 and takes 10, and Skip treats a negative count as zero.
            // TempModel is filled per key by SmsSendHelper.
            var orderList = list.OrderBy(o => o.TempCode).Skip((page - 1) * rows).Take(rows).Select(p => { return new SMSMsgTemplateOutputDto() { Id = p.Id, TempName = p.TempName, TempKey = p.TempKey, TempCode = p.TempCode, TempType = p.TempType, TempContent = p.TempContent, IsAble = p.IsAble, State = p.State,IsSys=p.IsSys,Reason=p.Reason,CreateTime=p.CreateTime, TempModel = smsHelper.GetSMSWildCardValue(p.TempKey) }; }).ToList();

            return orderList;
        }
        #endregion

        /// <summary>
        /// 查找消息模板(根据模板key)
        /// </summary>
        /// <param name="TempKey"></param>
        /// <returns></returns>
        public SMSMsgTemplateOutputDto GetTemplateMsg(string TempKey)
        {

            var templateMsg = new SMSMsgTemplateOutputDto();
            // This reads the repository directly instead of the cache, limited to the current
            // company; when nothing is found it returns an empty DTO.
            var result = _SMSMsgTemplateRepository.Find(p => p.CompID == _WorkContext.CompID && p.TempKey == TempKey);
            if (result != null)
            {
                templateMsg.InjectFrom(result);
            }
            return templateMsg;

        }

        /// <summary>
        /// 读取消费赠送模板短信
        /// </summary>
        /// <returns></returns>
        public string FindConponSendTemplateMsg()
        {
            // Returns an empty string when the config file is missing or no node has the code
            // YHQQFTZ; otherwise it returns the first child's value attribute from the first
            // matching node.
            string TempMsg = "";
            string filepaths = AppDomain.CurrentDomain.BaseDirectory + "\\Configs\\SMSCustomTemplate.config";
            if (System.IO.File.Exists(filepaths))
            {
                XmlDocument xmlRead = new XmlDocument();
                xmlRead.Load(filepaths);
                XmlNodeList nodes = xmlRead.SelectNodes("//templateService/templates");
                foreach (XmlNode node in nodes)
                {
                    if (node.Attributes["code"].Value == "YHQQFTZ")
                    {
                        TempMsg = node.ChildNodes[0].Attributes["value"].Value;
                        break;
                    }
                }

            }
            return TempMsg;
        }

        #region 获取缓存列表
        public List<SMSMsgTemplate> GetCacheList()
        {
            // The cache key is built from the lower-cased CompCode. On a miss, the loader calls
            // the parameterless GetList below, which returns this company's rows.
            return LuckCache.CacheInstance.Get<List<SMSMsgTemplate>>($"{_WorkContext.CompCode.ToLower()}:SMSMsgTemplate:All", () => { return GetList(); });
        }
        #endregion

        #region 移除缓存列表
        public void RemoveCacheList()
        {
            // This must build exactly the same key as GetCacheList, or the cached list would not
            // be cleared after writes.
            LuckCache.CacheInstance.Remove($"{_WorkContext.CompCode.ToLower()}:SMSMsgTemplate:All");
        }
        #endregion

        List<SMSMsgTemplate> GetList()
        {
            // Every row for the current CompID is loaded with no filtering or ordering; the
            // callers above filter and sort.
            return _SMSMsgTemplateRepository.Get(p => p.CompID == _WorkContext.CompID).ToList();
        }

    }
}
