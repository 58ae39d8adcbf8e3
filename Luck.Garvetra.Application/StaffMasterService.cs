/*
 * Keeps the link between staff and operator (MasterId) accounts for the current company, and binds
 * an operator to a WeChat Work identity. Every write goes through the repository and is committed
 * through the unit of work, and CreateLog records it along with the commit status. A successful
 * commit is followed by RemoveCacheList, so the company's cached list of all rows is reloaded on
 * the next read. Add and Update first check that MasterId is unique among the company's
 * non-deleted rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Core;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Server.Application;

namespace Luck.Garvetra.Application
{
    public class StaffMasterService : BusinessService
    {
        private readonly IStaffMasterRepository _IStaffMasterRepository;
        public StaffMasterService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            _IStaffMasterRepository = new StaffMasterRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson Add(OptionUserMasterDto model)
        {
            // An empty MasterId is rejected with the same code that a failed commit returns.
            if (string.IsNullOrWhiteSpace(model.MasterId))
            {
                return new ToResultJson(0, "009902");
            }
            // Only non-deleted rows of this company count as duplicates, so a deleted row's
            // MasterId can be used again.
            if (_IStaffMasterRepository.Single(p => p.CompID == _WorkContext.CompID && p.MasterId == model.MasterId && p.IsDelete == 0, true) != null)
            {
                return new ToResultJson(0, "990108");
            }

            StaffMaster _StaffMaster = new StaffMaster();
            _StaffMaster.MasterId = model.MasterId;
            _StaffMaster.StaffId = model.StaffId;
            _StaffMaster.Role = model.Role;
            // The id comes from IdWorker and is not read from the model.
            _StaffMaster.Id = IdWorker.Current.nextId();
            _StaffMaster.CompID = _WorkContext.CompID;
            _StaffMaster.ShopID = _WorkContext.ShopID;
            _StaffMaster.CreateUid = _WorkContext.UID;
            _StaffMaster.Create(_WorkContext.User);
            _IStaffMasterRepository.Create(_StaffMaster);

            ToResultJson _ResultJson = new ToResultJson();
            _ResultJson.status = _UnitOfWork.Commit() ? 1 : 0;
            // The log is written before the status is checked, so failed attempts are recorded
            // too.
            CreateLog(model, null, ActionsType.Create, I18n.T("员工对应操作员及权限"), "", (byte)_ResultJson.status);
            if (_ResultJson.status == 1)
            {
                // The cache is cleared only after a successful commit, so a failure leaves it as
                // it was.
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson Update(OptionUserMasterDto model)
        {
            // The duplicate check leaves out the row being edited, so saving an unchanged MasterId
            // passes.
            if (_IStaffMasterRepository.Single(p => p.CompID == _WorkContext.CompID && p.MasterId == model.MasterId && p.Id != model.StaffMasterId && p.IsDelete == 0, true) != null)
            {
                return new ToResultJson(0, "990108");
            }

            StaffMaster _Staff = _IStaffMasterRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == model.StaffMasterId, true);
            if (_Staff == null)
            {
                // A missing row returns status 0 together with a message.
                return new ToResultJson(0, "000000", "您修改的数据未找到");
            }
            // The copy is taken before any field changes, so the log can compare the old values
            // with the incoming model.
            var oldStaff = _Staff.DeepCopyByReflect<StaffMaster>();
            _Staff.Role = model.Role;
            _Staff.MasterId = model.MasterId;
            _Staff.Modify(_WorkContext.User);
            _IStaffMasterRepository.Update(_Staff);

            int status = _UnitOfWork.Commit() ? 1 : 0;
            if (status == 1)
            {
                RemoveCacheList();
                CreateLog(oldStaff, model, ActionsType.Update, I18n.T("员工对应操作员及权限"));

                return new ToResultJson(1, "000000");
            }
            // A failed commit is logged with status 0, and the cache is left untouched.
            CreateLog(oldStaff, model, ActionsType.Update, I18n.T("员工对应操作员及权限"), "", (byte)status);
            return new ToResultJson(0, "000000", "修改数据失败");
        }

        public ToResultJson OptionCheckAndBind(OptionUserMasterCheckDto model)
        {


            //第一步  检测当前用户能否绑定   -- 操作员
            StaffMaster _Staff = _IStaffMasterRepository.Single(p => p.CompID == _WorkContext.CompID && p.MasterId == model.MasterId && p.IsDelete == 0, true);
            // The operator must exist in this company and not be deleted.
            if (_Staff == null)
            {
                return new ToResultJson(0, "990110");
            }
            // Rows whose Role is StaffMasterRole.会员 cannot be bound.
            if (_Staff.Role == (byte)StaffMasterRole.会员)
            {
                return new ToResultJson(0, "990111");
            }

            //第二步  检测企业微信能否绑定此账号---  企业微信
            Luck.Server.DTO.CompInfo _CompInfo = new Luck.Server.Application.CompService().GetCompInfoByID(_Staff.CompID);
            // The company must exist and its AgentTag must equal the one value checked here.
            if (_CompInfo == null || _CompInfo.AgentTag != "welrelix")
            {
                return new ToResultJson(0, "990118");
            }

            //第三步  绑定操作员
            _Staff.qy_corpid = model.QyCorpid;
            // The WeChat Work corp id, user id and openid are copied from the request onto the
            // operator row.
            _Staff.qy_userid = model.QyUserid;
            _Staff.openid = model.Openid;
            _Staff.Modify(_WorkContext.User);
            _IStaffMasterRepository.Update(_Staff);

            int status = _UnitOfWork.Commit() ? 1 : 0;
            if (status == 1)
            {
                // The online-user entry is removed under a key built from the current context's
                // CompID and UID, not from the bound row; CompID 12 and UID 34 give
                // "12_34_qywechat".
                LuckCache.CacheInstance.Remove("onlineusers", string.Format("{0}_{1}_qywechat", this._WorkContext.CompID, this._WorkContext.UID));
                RemoveCacheList();
                CreateLog(_Staff, model, ActionsType.Update, I18n.T("企业微信登录绑定"));
                // On success the updated row is returned as the result data.
                return new ToResultJson(1, "000000", "操作成功", _Staff);
            }
            CreateLog(_Staff, model, ActionsType.Update, I18n.T("企业微信登录绑定"), "", (byte)status);
            return new ToResultJson(0, "000000", "修改数据失败");
        }

        public StaffMaster GetByMaster(string MasterId)
        {
            // Returns null when this company has no non-deleted row with that MasterId.
            return _IStaffMasterRepository.Single(p => p.CompID == _WorkContext.CompID && p.MasterId == MasterId && p.IsDelete == 0, true);
        }

        /// <summary>
        /// 获取全部可用列表
        /// </summary>
        /// <returns></returns>
        public List<StaffMaster> GetAllList(bool includeDelete = false)
        {
            if (includeDelete)
                return GetCacheList();
            // IsDelete == 0 keeps active rows; passing true returns the cached list unfiltered.
            return GetCacheList().Where(p => p.IsDelete == 0).ToList();
        }

        #region 私有方法
        /// <summary>
        /// 删除本地缓存
        /// </summary>
        public void RemoveCacheList()
        {
            // This key must match GetCacheList; company code "ABC" gives "abc:StaffMaster:All".
            string key = string.Format("{0}:StaffMaster:All", _WorkContext.CompCode.ToLower());
            LuckCache.CacheInstance.Remove(key);
        }

        /// <summary>
        /// 获取当前租户配置列表缓存
        /// </summary>
        /// <returns></returns>
        private List<StaffMaster> GetCacheList()
        {
            string key = string.Format("{0}:StaffMaster:All", _WorkContext.CompCode.ToLower());
            // The lambda supplies every row of the company, deleted ones included, so both
            // GetAllList modes share one cache entry.
            return LuckCache.CacheInstance.Get(key, () => _IStaffMasterRepository.Get(p => p.CompID == _WorkContext.CompID));
        }

        #endregion
    }
}
