/*
 * Manages a company's operator accounts: listing them, creating, editing, soft-deleting, changing
 * passwords and looking them up. Most reads go through one cached list per company, keyed
 * "{compcode}:Master:All", which GetList fills on a miss and GetAll filters to non-deleted rows.
 * Every successful write calls RemoveCacheList, so the next read reloads from the database. Most
 * writes go through the repository and one _UnitOfWork.Commit, but Update writes a fixed set of
 * columns through the write-connection helper, and GetByPaged runs raw SQL on the read-connection
 * helper. Create also inserts a starting shift turnover statistics row in the same commit, and
 * each mutating method writes a log entry through CreateLog.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.DTO;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Newtonsoft.Json;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;

namespace Luck.Garvetra.Application
{
    public  class MasterService : ServiceBase
    {
        /// <summary>
        /// Built on the unit of work's write and read contexts, so its Create and Update calls are
        /// only saved when _UnitOfWork.Commit runs.
        /// </summary>
        readonly IMasterRepository _MasterRepository;

        /// <summary>
        /// Used only by Create, to add the starting statistics row in the same commit as the new
        /// operator.
        /// </summary>
        protected readonly IUserShiftTurnoverStatisticsRepository _UserShiftTurnoverStatisticsRepository;

        /// <summary>
        /// Uses the read connection string; only GetByPaged runs queries through it.
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperHelper;

        /// <summary>
        /// Uses the main connection string; Update writes through it directly, so that write is not
        /// part of any _UnitOfWork.Commit.
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperWriteHelper;

        /// <summary>
        /// Both repositories share the same unit-of-work contexts, which is what lets Create save
        /// the operator and its statistics row in one commit.
        /// </summary>
        public MasterService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString);
            _GarvetraDapperWriteHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ConnectString);
            this._MasterRepository = new MasterRepository<GarvetraDbContext>(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
            this._UserShiftTurnoverStatisticsRepository = new UserShiftTurnoverStatisticsRepository<GarvetraDbContext>(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
        }

        /// <summary>
        /// 基本用户列表
        /// </summary>
        /// <returns></returns>
        public List<MasterBaseDto> BaseList(string shopId = "")
        {
            // An empty shopId returns every non-deleted operator of the company. When UserName is
            // blank the account is shown instead; for example, UserName "  " with UserAccount
            // "op01" yields "op01".
            if (string.IsNullOrEmpty(shopId))
            {
                return this.GetAll(false).Select(x => new MasterBaseDto { Id = x.Id, UserName = string.IsNullOrWhiteSpace(x.UserName) ? x.UserAccount : x.UserName }).ToList();
            }

            return this.GetAll(false).Where(p=>p.ShopID == shopId).Select(x => new MasterBaseDto { Id = x.Id, UserName = string.IsNullOrWhiteSpace(x.UserName) ? x.UserAccount : x.UserName }).ToList();
        }

        /// <summary>
        /// 基本用户列表
        /// </summary>
        /// <returns></returns>
        public List<MasterShopBaseDto> BaseShopList(string shopId = "")
        {
            // Unlike BaseList, a blank UserName becomes a fixed placeholder literal rather than
            // the account, and the account is returned in its own field. When no operators match,
            // the result is an empty list.
            List<Master> allMaster = new List<Master>();
            if (string.IsNullOrEmpty(shopId))
            {
                allMaster = this.GetAll(false);
            }
            else
            {
                allMaster = this.GetAll(false).Where(p => p.ShopID == shopId).ToList();
            }
            List<MasterShopBaseDto> resultList = new List<MasterShopBaseDto>();
            if (allMaster != null && allMaster.Any())
            {
                foreach (var masterItem in allMaster)
                {
                    MasterShopBaseDto item = new MasterShopBaseDto();
                    item.Id = masterItem.Id;
                    item.UserName = string.IsNullOrWhiteSpace(masterItem.UserName) ? "未设置" : masterItem.UserName;
                    item.ShopID = masterItem.ShopID;
                    item.UserAccount = masterItem.UserAccount;
                    resultList.Add(item);
                }
            }

            return resultList;
        }

        /// <summary>
        /// 员工归属人列表
        /// </summary>
        /// <returns></returns>
        public List<MasterBaseDto> GetStaffAscriptionUserList(string shopId, string userId)
        {
            // Returns the shop's operators that are not yet the ascription user of any staff
            // record. The userId passed in stays selectable, so the current owner of a staff
            // record being edited is still listed. For example, if staff are ascribed to A and B
            // and userId is B, only A is excluded.
            var allMasterList = this.GetAll(false).Where(p => p.ShopID == shopId);
            if (allMasterList == null || !allMasterList.Any())
            {
                return new List<MasterBaseDto>();
            }
            // All staff records are loaded and filtered in memory, and only their non-empty
            // AscriptionUserID values are used.
            List<StaffInfo> staffAllList = new StaffInfoService(this._WorkContext).GetAllList(false);
            if (staffAllList != null && staffAllList.Any())
            {
                List<string> userIds = staffAllList.Where(p => !string.IsNullOrEmpty(p.AscriptionUserID)).Select(p => p.AscriptionUserID).ToList();
                if (userIds != null && userIds.Any())
                {
                    if (!string.IsNullOrWhiteSpace(userId))
                    {
                        // The caller's own user is dropped from the exclusion list, so it survives
                        // the filter below.
                        userIds = userIds.Where(p => p != userId).ToList();
                    }
                    if (userIds != null && userIds.Any())
                    {
                        // ToList materializes the filtered set once, so the emptiness check and
                        // the loop below do not re-run the Contains filter.
                        allMasterList = allMasterList.Where(p => !userIds.Contains(p.Id)).ToList();

                        // If every operator of the shop is already assigned, an empty list is
                        // returned instead of an empty loop result.
                        if (allMasterList == null || !allMasterList.Any())
                        {
                            return new List<MasterBaseDto>();
                        }
                    }
                }
            }
            List<MasterBaseDto> dataResult = new List<MasterBaseDto>();
            foreach (var item in allMasterList)
            {
                MasterBaseDto model = new MasterBaseDto();
                model.Id = item.Id;
                model.UserName = item.UserName;
                // Same display-name fallback as BaseList: a blank name is replaced by the account.
                if (string.IsNullOrWhiteSpace(item.UserName))
                {
                    model.UserName = item.UserAccount;
                }
                dataResult.Add(model);
            }
            return dataResult;
        }

        /// <summary>
        /// 添加操作员
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson Create(MasterInputDto inputDto)
        {
            ToResultJson result = new ToResultJson();
            // The operator quota depends on the management mode. In store mode, non-deleted
            // operators of the target shop are counted against that shop's OperatorNum; otherwise
            // all non-deleted operators of the company are counted against the company's UserNum.
            // The check uses >=, so with a limit of 5 and 5 existing operators the sixth is
            // rejected.
            if (this._WorkContext.IsStoreManagement == (int)Luck.Garvetra.Enums.StoreManagementEnum.IsStore)
            {
                //连锁门店管理时- 限制操作员个数
                int operatorNum = this._MasterRepository.GetAll(false).Count(p => p.ShopID == inputDto.ShopID && p.IsDelete == (int)DeleteEnums.NotDeleted
                && p.CompID == this._WorkContext.CompID);
                var shopInfoEntity = new ShopInfoService(this._WorkContext).GetByIDNoCache(inputDto.ShopID);
                if (operatorNum >= shopInfoEntity.OperatorNum)
                {
                    return new ToResultJson(0, "120109");
                }
            }
            else
            {
                //集团管理列表时 - 限制操作员个数
                var comp = new CompService().RefreshCompInfoByCode(this._WorkContext.CompCode);
                if (this._MasterRepository.GetAll(false).Count(p => p.IsDelete == (int)DeleteEnums.NotDeleted && p.CompID == this._WorkContext.CompID) >= comp.UserNum)
                {
                    //限制个数
                    return new ToResultJson(0, "120107");
                }
            }
            // Accounts must be unique, ignoring case, among non-deleted operators of the company;
            // the account of a deleted operator can be reused.
            if (this._MasterRepository.GetAll(false).Any(p => p.CompID == this._WorkContext.CompID && p.IsDelete == (int)DeleteEnums.NotDeleted && p.UserAccount.ToLower() == inputDto.UserAccount.ToLower()))
            {
                return new ToResultJson(0, "120108");
            }
            Master model = new Master();
            // InjectFrom copies matching properties from the input. Id is assigned after it, so
            // any Id sent in the input is overwritten by a new generated one.
            model.InjectFrom(inputDto);
            model.Id = IdWorker.Current.nextId();
            model.Create(this._WorkContext.User);
            model.SetTenantId(this._WorkContext.User);
            // The plain password from the input is replaced by its MD5 hash, the same form that
            // CheckMasterPwd and UpdateMyPassWord compare against.
            model.Password = SecureHelper.MD5(model.Password);
            model.CanLogin = 1;
            this._MasterRepository.Create(model);
            // The same serialized empty PreferentialData string fills both preferential detail
            // fields of the statistics row.
            string preferentialDetail = JsonConvert.SerializeObject(new PreferentialData());
            // A starting statistics row is seeded for the new operator, with both its statistical
            // and turnover time set to the operator's creation time.
            UserShiftTurnoverStatistics userShift = new UserShiftTurnoverStatistics
            {
                Id = IdWorker.Current.nextId(),
                CompID = this._WorkContext.CompID,
                ShopID = model.ShopID,
                OperatorUid = model.Id,
                StatisticalTime = model.CreateTime,
                TurnOverStatus = (int)StatisticalStatus.Failure,
                OpenCardDetail = string.Empty,
                ConsumeDetail = string.Empty,
                PreferentialDetail = preferentialDetail,
                TopUpDetail = string.Empty,
                RechargeCountDetail = string.Empty,
                RechargeCountPreferentialDetail = preferentialDetail,
                ReturnGoodsDetail = string.Empty,
                TotalInComeDetail = string.Empty,
                Remark = string.Empty,
                TurnOverTime = model.CreateTime
            };
            this._UserShiftTurnoverStatisticsRepository.Create(userShift);
            // One commit saves both the operator and its statistics row, so either both are stored
            // or neither is.
            result.status = this._UnitOfWork.Commit() ? (int)StatusCode.Success : (int)StatusCode.Error;
            if (result.status == (int)StatusCode.Success)
            {
                //移除缓存
                this.RemoveCacheList();
            }
            // The log is written whether the commit succeeded or not, with the result status
            // passed as a byte.
            this.CreateLog(null, model, ActionsType.Add, I18n.T("用户管理", "zh_CN"), "创建用户信息", (byte)result.status);

            return result;
        }

        /// <summary>
        /// 修改操作员
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson Update(MasterInputDto inputDto)
        {
            ToResultJson result = new ToResultJson();
            // A deep copy is taken before any change, so the log can record the old values next to
            // the new ones.
            var model = this.GetByID(inputDto.Id);
            var cloneModel = model.DeepCopyByReflect(); //原始对象
            // The password must be settled on the input before InjectFrom copies it over. A blank
            // password keeps the stored hash, and any other value is hashed.
            if (string.IsNullOrEmpty(inputDto.Password))
            {
                inputDto.Password = model.Password;
            }
            else
            {
                inputDto.Password = SecureHelper.MD5(inputDto.Password);
            }

            model.InjectFrom(inputDto);
            model.Modify(this._WorkContext.User);
            // Only the listed columns of tbl_user are written for this Id, so fields such as
            // CompID, IsDelete and CreateTime keep their stored values. The helper's return value
            // is used directly as the status and compared with StatusCode.Success below.
            result.status = _GarvetraDapperWriteHelper.Instance.Update<Master>(model, "tbl_user", "Id='" + model.Id + "'", new string[]
            {
                "ModifyUid", "ModifyTime", "UserName","Password", "UserAccount","Mobile", "Address","State","Remark","RoleId","ShopID","IsSMS","IsProgram","ConsumePayChannel","RechargePayChannel","MerchantShopNum"
            });

            if (result.status == (int)StatusCode.Success)
            {
                //移除缓存
                this.RemoveCacheList();
            }
            this.CreateLog(cloneModel, model, ActionsType.Edit, I18n.T("用户管理", "zh_CN"), "修改用户信息", (byte)result.status);

            return result;
        }

        /// <summary>
        /// 修改操作员（API 接口对外开放）
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson UpdateByAPI(MasterUpdateMyInfoDto inputDto)
        {
            // The operator is found by account, ignoring case, among cached non-deleted operators;
            // if none is found an error result is returned. Only name, address and mobile are
            // changed.
            var model = this.GetByAccount(inputDto.UserAccount);
            if (model == null)
            {
                return new ToResultJson(0, "120101");
            }
            var cloneModel = model.DeepCopyByReflect(); //原始对象

            model.UserName = inputDto.UserName;
            model.Address = inputDto.Address;
            model.Mobile = inputDto.Mobile;
            model.Modify(this._WorkContext.User);
            this._MasterRepository.Update(model);

            ToResultJson to = new ToResultJson();
            // Unlike Create and Update, this result carries a code and message on both outcomes,
            // and the log is written only after a successful commit.
            to.status = this._UnitOfWork.Commit() ? (int)StatusCode.Success : (int)StatusCode.Error;
            if (to.status == (int)StatusCode.Success)
            {
                to.code = "000000";
                to.msg = "操作成功";

                //移除缓存
                this.RemoveCacheList();

                this.CreateLog(cloneModel, model, ActionsType.Edit, I18n.T("用户管理", "zh_CN"), "修改用户信息", (byte)to.status);
            }
            else
            {
                to.code = "009902";
                to.msg = "操作失败";
            }

            return to;
        }

        /// <summary>
        /// 删除用户
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ToResultJson Delete(string id)
        {
            ToResultJson result = new ToResultJson();
            // A soft delete: the entity is changed through Remove and saved with Update, so the
            // row stays readable through GetContailDeleteByID.
            var model = this.GetByID(id);
            model.Remove(this._WorkContext.User);
            this._MasterRepository.Update(model);
            result.status = this._UnitOfWork.Commit() ? (int)StatusCode.Success : (int)StatusCode.Error;
            if (result.status == (int)StatusCode.Success)
            {
                //移除在线用户
                LuckCache.CacheInstance.Remove("onlineusers", string.Format("{0}_{1}_api", this._WorkContext.CompID, id));
                this.RemoveCacheList();
            }
            this.CreateLog(null, model, ActionsType.Delete, I18n.T("用户管理", "zh_CN"), "删除用户信息", (byte)result.status);

            return result;
        }
        /// <summary>
        /// 获取用户分页列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="filterDto"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<MasterOutputDto> GetByPaged(int page, int rows, MasterFilterDto filterDto, out int total)
        {
            // Builds the inner query, always scoped to the current company and to non-deleted
            // rows, then wraps it so that one round trip returns both the page and the total row
            // count.
            StringBuilder strWhere = new StringBuilder();
            string shopId = null;
            strWhere.Append(" SELECT a.Id,a.UserName,a.UserAccount,a.Mobile,a.State,a.Remark,a.RoleId,a.ShopID,a.CompID,a.IsDelete,a.CreateTime,b.ShopName,a.Address,c.RoleName ");
            strWhere.Append(" FROM `tbl_user` a INNER JOIN tbl_shop b on a.CompID=b.CompID and a.ShopID=b.Id ");
            strWhere.Append(" LEFT JOIN tbl_user_role c on a.CompID=c.CompID and a.RoleId=c.Id ");
            strWhere.AppendFormat(" where a.CompID = {0} AND a.IsDelete= 0 ", this._WorkContext.CompID);
            // The shop filter comes from the explicit filter first. Without one, a context whose
            // ShopID differs from MShopID sees only its own shop. Otherwise every shop of the
            // company is included.
            if (!string.IsNullOrEmpty(filterDto.ShopID))
            {
                strWhere.Append(" AND a.ShopID=@ShopID");
                shopId = filterDto.ShopID;
            }
            else
            {
                if (this._WorkContext.ShopID != this._WorkContext.MShopID)
                {
                    strWhere.Append(" AND a.ShopID = @ShopID");
                    shopId = this._WorkContext.ShopID;
                }
            }

            // A State of 0 or less means no state filter.
            if (filterDto.State > 0)
            {
                strWhere.AppendFormat(" AND a.State={0}", filterDto.State);
            }

            if (!string.IsNullOrEmpty(filterDto.RoleId))
            {
                strWhere.Append(" AND a.RoleId=@RoleId");
            }

            // The same contains-pattern is matched against both the name and the account.
            if (!string.IsNullOrEmpty(filterDto.UserName))
            {
                strWhere.Append(" AND ( a.UserName LIKE @UserName OR a.UserAccount LIKE @UserName)");
            }
            strWhere.Append(" ORDER BY a.CreateTime DESC");
            // Page 0 is treated as page 1. For example, page 3 with 20 rows gives "LIMIT 40, 20".
            string limit = string.Format(" LIMIT {0}, {1}  ", page == 0 ? 0 : (page - 1) * rows, rows);
            // SQL_CALC_FOUND_ROWS lets FOUND_ROWS() return the count without the LIMIT, which
            // fills total.
            string select = "SELECT SQL_CALC_FOUND_ROWS *  FROM  ({0}) tbl " + limit + " ; SELECT FOUND_ROWS() as total;";
            string strSearch = string.Format(select, strWhere.ToString());
            // The user name is wrapped in % for a contains match; ShopID stays null when no shop
            // filter was added.
            var parameters = new
            {
                ShopID = shopId,
                RoleId = filterDto.RoleId,
                UserName = "%" + filterDto.UserName + "%"
            };
            List<MasterOutputDto> dataList = _GarvetraDapperHelper.Instance.GetPaged<MasterOutputDto>(strSearch, out total, parameters);

            return dataList;
        }


        /// <summary>
        /// 获取管理员信息
        /// </summary>
        /// <returns></returns>
        public MasterOutputDto GetDtoByID()
        {
            // Reads the current user by UID. When no operator is found, an empty DTO is returned
            // rather than null.
            var model = this.GetByID(this._WorkContext.UID);
            MasterOutputDto dto = new MasterOutputDto();
            if (model != null && !string.IsNullOrWhiteSpace(model.Id))
            {
                dto.InjectFrom(model);
            }
            return dto;

        }
        /// <summary>
        /// 修改管理员密码
        /// </summary>
        /// <param name="pwd"></param>
        /// <returns></returns>
        public ToResultJson UpdateAdminPwd(string pwd)
        {
            ToResultJson to = new ToResultJson();
            // Changes the password of the current user and rejects a UID that matches no operator.
            var model = this.GetByID(this._WorkContext.UID);
            if (model == null || string.IsNullOrWhiteSpace(model.Id))
            {
                return new ToResultJson(0, "009905", "操作员信息不存在");
            }
            var cloneModel = model.DeepCopyByReflect(); //原始对象
            model.Password = SecureHelper.MD5(pwd);
            model.Modify(this._WorkContext.User);
            this._MasterRepository.Update(model);

            to.status = this._UnitOfWork.Commit() ? (int)StatusCode.Success : (int)StatusCode.Error;
            if (to.status == (int)StatusCode.Success)
            {
                to.code = "000000";
                // On success, data holds the URL-encoded DES encryption of "account|plain
                // password" using the company's InterfaceKey; for account "op01" and password "x"
                // the encrypted text is "op01|x".
                CompInfo compInfo = new CompService().GetCompInfoByCode(this._WorkContext.CompCode);
                to.data = HttpUtility.UrlEncode(DESHelper.Encrypt(string.Format("{0}|{1}", model.UserAccount, pwd), compInfo.InterfaceKey));
                this.RemoveCacheList();
            }
            else
            {
                to.code = "009902";
                to.msg = "修改管理员密码失败";
            }

            this.CreateLog(cloneModel, model, ActionsType.Edit, I18n.T("用户管理", "zh_CN"), "修改管理员密码", (byte)to.status);

            return to;
        }
        /// <summary>
        /// 查询用户基础信息
        /// </summary>
        /// <returns></returns>
        public MasterUpdateMyInfoDto GetMyBaseInfo()
        {  
            // Copies the current user's editable profile fields into the DTO.
            var model = this.GetByID();
            MasterUpdateMyInfoDto update = new MasterUpdateMyInfoDto
            {
                Id = model.Id,
                UserAccount = model.UserAccount,
                UserName = model.UserName,
                Mobile = model.Mobile,
                Remark = model.Remark
            };
            return update;
        }
        /// <summary>
        /// 修改我的个人基础信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson UpdateMy(MasterUpdateMyInfoDto model)
        {
            // Reads the repository directly rather than the cache, and only non-deleted operators
            // qualify. Only name, mobile and remark change.
            var dbUser = _MasterRepository.Find(p => p.Id == model.Id && p.IsDelete == (int)DeleteEnums.NotDeleted);
            if (dbUser == null)
            {
                return new ToResultJson(0, "120101", "操作员信息不存在");
            }
            var cloneModel = dbUser.DeepCopyByReflect(); //原始对象

            dbUser.UserName = model.UserName;
            dbUser.Mobile = model.Mobile;
            dbUser.Remark = model.Remark;

            _MasterRepository.Update(dbUser);

            var action = _UnitOfWork.Commit();

            if (action)
            {
                // The log pairs the original entity with the input DTO, and it is written only
                // after a successful commit.
                CreateLog(cloneModel,model, ActionsType.Edit, I18n.T("操作员数据修改", "zh_CN"));
                this.RemoveCacheList();
                return new ToResultJson((int)StatusCode.Success, "000000");
            }
            return new ToResultJson((int)StatusCode.Error, "009902");

        }
        /// <summary>
        /// 修改个人密码
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson UpdateMyPassWord(MasterUpdateMyPasswordDto model,bool isCheckOldPwd=true)
        {
            // Like UpdateMy, this bypasses the cache and requires a non-deleted operator.
            var dbUser = _MasterRepository.Find(p => p.Id == model.Id && p.IsDelete == (int)DeleteEnums.NotDeleted);
            if (dbUser == null)
            {
                return new ToResultJson(0, "120101", "操作员信息不存在");
            }
            // When isCheckOldPwd is false, the old-password check is skipped and the log text
            // switches to the password-recovery wording.
            if (isCheckOldPwd && dbUser.Password != SecureHelper.MD5(model.OldPwd))
            {
                return new ToResultJson(0, "120102", "操作员原密码错误");
            }
            var cloneModel = dbUser.DeepCopyByReflect(); //原始对象

            dbUser.Password = SecureHelper.MD5(model.Password);

            _MasterRepository.Update(dbUser);

            var action = _UnitOfWork.Commit();

            if (action)
            {
                CreateLog(cloneModel, dbUser, ActionsType.Edit, isCheckOldPwd ? I18n.T("操作员修改密码", "zh_CN") : I18n.T("操作员找回密码", "zh_CN"));
                this.RemoveCacheList();
                return new ToResultJson((int)StatusCode.Success, "000000");
            }
            return new ToResultJson((int)StatusCode.Error, "009902");
        }

        public ToResultJson CheckMasterPwd(string pwd)
        {
            Master model = _MasterRepository.Find(p => p.Id == _WorkContext.UID && p.IsDelete == (int)DeleteEnums.NotDeleted);
            if (model == null)
            {
                return new ToResultJson(0, "120101", "操作员信息不存在");
            }
            // Compares the stored hash with the hash of the input using ordinal comparison; a
            // match returns status 1.
            if (string.CompareOrdinal(model.Password, SecureHelper.MD5(pwd)) != 0)
            {
                return new ToResultJson(0, "100003", "密码错误");
            }
            return new ToResultJson(1, "000000");
        }

        /// <summary>
        /// 获取列表
        /// </summary>
        /// <returns></returns>
        public List<Master> GetMasterList()
        {
            // Reads non-deleted operators of the company straight from the repository, not from
            // the cache.
            return _MasterRepository.Get(p => p.CompID == this._WorkContext.CompID && p.IsDelete == (int)DeleteEnums.NotDeleted, null, false);
        }

        /// <summary>
        /// 获取用户信息
        /// </summary>
        /// <returns></returns>
        public Master GetByID()
        {
            return this.GetByID(this._WorkContext.UID);
        }
        /// <summary>
        /// 获取操作员
        /// </summary>
        /// <param name="shopNum"></param>
        /// <returns></returns>
        public Master GetByShopNum(string shopNum)
        {
            // Returns the first non-deleted operator of the company whose MerchantShopNum equals
            // shopNum, or null.
            return _MasterRepository.Find(p => p.CompID == this._WorkContext.CompID && p.IsDelete == (int)DeleteEnums.NotDeleted && p.MerchantShopNum == shopNum);
        }

        /// <summary>
        /// 根据ID 查询
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Master GetByID(string id)
        {
            // Scoped to the current company, with no IsDelete filter, so deleted operators are
            // also returned.
            return _MasterRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == id, true);
        }

        /// <summary>
        /// 根据ID 查询（不走缓存）
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Master GetByIDNoCache(string id)
        {
            // Has neither a company nor a deletion filter; it matches on Id alone.
            return _MasterRepository.Find(p => p.Id == id);
        }
        /// <summary>
        /// 根据账号查询
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public Master GetByAccount(string account)
        {
            // Searches only cached non-deleted operators, ignoring case with current-culture
            // rules, and returns the first match or null.
            return this.GetAll().FirstOrDefault(p => p.UserAccount.Equals(account, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// 获得所有
        /// </summary>
        /// <returns></returns>
        public List<Master> GetAll(bool includeDelete = false)
        {
            // With includeDelete the cached list is returned as read. Otherwise a new list is
            // built holding only the non-deleted rows.
            if (includeDelete)
            {
                return GetCacheList();
            }
            else
            {
                return GetCacheList().Where(p => p.IsDelete == (int)DeleteEnums.NotDeleted).ToList();
            }

        }
        /// <summary>
        /// 移除缓存列表
        /// </summary>
        public void RemoveCacheList()
        {
            // This key must keep the same format as the one in GetCacheList, or writes would stop
            // invalidating the cached list.
            LuckCache.CacheInstance.Remove(string.Format("{0}:Master:All", this._WorkContext.CompCode.ToLower()));
        }

        /// <summary>
        /// 根据公司获取总管理员
        /// </summary>
        /// <returns></returns>
        public Master GetSupperMaster()
        {
            // Returns the first cached non-deleted operator whose RoleId is the literal "admin",
            // or null.
            return this.GetAll().FirstOrDefault(p => p.RoleId == "admin");
        }

        /// <summary>
        /// 根据门店获取总负责人
        /// </summary>
        /// <returns></returns>
        public Master GetShopSupperMaster(string shopId)
        {
            // Returns the earliest-created operator of the shop that is non-deleted and in Normal
            // state.
            return _MasterRepository.Get(
                p => p.CompID == this._WorkContext.CompID && p.State == (int)MasterStateEnum.Normal && p.IsDelete == (int)DeleteEnums.NotDeleted && p.ShopID == shopId
                , null, true).OrderBy(p => p.CreateTime).FirstOrDefault();
        }

        /// <summary>
        /// 获取管理员缓存列表
        /// </summary>
        /// <returns></returns>
        List<Master> GetCacheList()
        {
            // On a cache miss the factory loads the list with GetList and stores it under the
            // per-company key. The cached list includes deleted rows, which GetAll filters out
            // when asked.
            var listMaster = LuckCache.CacheInstance.Get<List<Master>>(string.Format("{0}:Master:All", this._WorkContext.CompCode.ToLower()),
                () =>
                {
                    return GetList();
                });
            return listMaster;
        }

        /// <summary>
        /// 加载用户列表
        /// </summary>
        /// <returns></returns>
        List<Master> GetList()
        {
            // Loads every operator of the company, deleted ones included, which GetAll(true) and
            // GetContailDeleteByID depend on.
            return _MasterRepository.Get(p => p.CompID == this._WorkContext.CompID, null, false);
        }

        /// <summary>
        /// 根据id 查询 包括删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Master GetContailDeleteByID(string id)
        {
            // Searches the cached list including deleted operators, so ids of soft-deleted
            // operators still resolve.
            return this.GetAll(true).FirstOrDefault(p => p.Id == id);
        }
    }
}
