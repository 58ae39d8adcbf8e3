/*
 * Combines the system payment types from configuration with each company's custom payment types,
 * and flags each one as enabled or not. Custom types are read through a cache keyed by the company
 * code; Create, Update and Delete stage changes, commit them through the unit of work, and write a
 * log entry with the outcome. On a successful commit they clear that cache key, so the next read
 * reloads from the repository. AllEnablePaymentList turns the company's configured payment codes
 * into grouped codes, and AllPaymentList uses that list to set IsEnable.
 */
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Server.Application;

using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;

using Omu.ValueInjecter;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 自定义支付方式服务
    /// </summary>
    public class CustomPaymentTypeService : ServiceBase
    {
        #region 构造函数
        private readonly ICustomPaymentTypeRepository _CustomPaymentTypeRepository;
        /// <summary>
        /// 构造函数
        /// </summary>

        public CustomPaymentTypeService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // Both contexts come from the unit of work, so every change staged here is saved by a
            // single _UnitOfWork.Commit.
            _CustomPaymentTypeRepository = new CustomPaymentTypeRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }
        #endregion

        #region 基础方法
        /// <summary>
        /// 获取所有支付方式列表(系统支付方式+自定义支付方式)，sort升序排序
        /// </summary>
        /// <param name="includeDelete">是否包含逻辑删除</param>
        /// <returns></returns>
        public List<PaymentTypeDto> AllPaymentList(bool includeDelete = false)
        {
            // System entries come first, ordered by their configured sort. Custom entries follow,
            // ordered by Sort, and use their own Id rather than the code as Id.
            var codes = ConfigureManager.PaymentConfig.Payments;    
            var customList = GetAll(includeDelete);
            var result = new List<PaymentTypeDto>();
            foreach (var item in codes.OrderBy(x => x.sort))
            {
                result.Add(new PaymentTypeDto()
                {
                    Id = item.code,
                    Icon = item.icon,
                    IsSys = 1,
                    PaymentCode = item.code,
                    PaymentName = item.name
                });
            }
            foreach (var item in customList.OrderBy(x => x.Sort))
            {
                result.Add(new PaymentTypeDto()
                {
                    Id = item.Id,
                    Icon = item.Icon,
                    IsSys = 0,
                    PaymentCode = item.PaymentCode,
                    PaymentName = item.PaymentName
                });
            }

            #region 标记是否启用
            // The enabled list has grouped codes in place of some system codes, so the checks
            // below compare against the grouped code for those groups.
            var payconfigList = AllEnablePaymentList();
            foreach (var item in result)
            {
                // Codes 010, 020, 200 and 300 count as enabled when 005 is in the enabled list,
                // because AllEnablePaymentList rewrites those codes to 005.
                if (item.PaymentCode == "010" ||
                    item.PaymentCode == "020" ||
                    item.PaymentCode == "200" ||
                    item.PaymentCode == "300")
                {
                    if (payconfigList.Where(s => s.code == "005").Count() > 0)
                    {
                        item.IsEnable = 1;
                    }
                }
                else if (item.PaymentCode == "006" ||
                    item.PaymentCode == "007" ||
                    item.PaymentCode == "008")
                {
                    // Codes 006, 007 and 008 likewise depend on 009, which AllEnablePaymentList
                    // uses in their place.
                    if (payconfigList.Where(s => s.code == "009").Count() > 0)
                    {
                        item.IsEnable = 1;
                    }
                }
                else
                {
                    // Any other code, system or custom, is matched directly against the enabled
                    // codes.
                    if (payconfigList.Where(s => s.code == item.PaymentCode).Count() > 0)
                    {
                        item.IsEnable = 1;
                    }
                    else
                    {
                        item.IsEnable = 0;
                    }
                }
            }
            #endregion
            return result;
        }

        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson Create(CustomPaymentTypeInputDto model)
        {
            var t = new CustomPaymentType();
            t.InjectFrom(model);
            t.Id = IdWorker.Current.nextId();
            // The spell code of the name is the prefix of the new PaymentCode.
            var spell = PinYinHelper.GetSpellCode(model.PaymentName);
            // The name check covers system types and deleted custom types too, so a name used by
            // either is refused with 110210.
            var allPayment = AllPaymentList(true);
            if (allPayment.Any(x => x.PaymentName == model.PaymentName))
            {
                return new ToResultJson(0, "110210");
            }
            // Sort continues from the highest Sort of all custom rows, deleted ones included.
            // Example: a spell code of "ab" and a highest Sort of 3 give PaymentCode "ab4" and
            // Sort 4; with no rows it is "ab1" and 1.
            var all = GetAll(true);
            int maxVersion = 0;
            if (all != null && all.Any())
            {
                maxVersion = all.Max(p => p.Sort);
            }
            t.PaymentCode = spell + (maxVersion + 1).ToString();
            t.Sort = maxVersion + 1;
            t.Create(_WorkContext.User);
            t.SetTenantId(_WorkContext.User);
            _CustomPaymentTypeRepository.Create(t);

            bool iRet = _UnitOfWork.Commit();
            // The log is written whether or not the commit succeeded, and the byte records the
            // outcome.
            CreateLog(null, t, ActionsType.Create, I18n.T("支付方式管理", "zh_CN"), "创建支付方式", (iRet ? (byte)1 : (byte)0));
            if (iRet)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 修改(UI.PW层传入model,必须赋值ID主键属性)
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson Update(CustomPaymentTypeInputDto model)
        {
            // GetByID only sees rows that are not deleted, so a deleted ID also returns 110201.
            var t = GetByID(model.Id);
            if (t == null)
            {
                return new ToResultJson(0, "110201");
            }
            // This snapshot is taken before the change and passed to CreateLog as the old state.
            var oldModel = t.DeepCopyByReflect();

            var newModel = new CustomPaymentType();
            newModel.InjectFrom(model);

            // Only Icon is copied from the input; the name, code and sort of the stored row stay
            // unchanged.
            t.Icon = model.Icon;
            t.Modify(_WorkContext.User);
            _CustomPaymentTypeRepository.Update(t);


            
            bool iRet = _UnitOfWork.Commit();
            CreateLog(oldModel, t, ActionsType.Update, I18n.T("支付方式管理", "zh_CN"), "修改支付方式", (iRet ? (byte)1 : (byte)0));
            if (iRet)
            {
                RemoveCacheList();
                SysArgumentService sysService = new SysArgumentService(_WorkContext);
                // ResetPaymentConfig runs only after a successful commit and is passed the payment
                // code.
                sysService.ResetPaymentConfig(t.PaymentCode);
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");

        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ToResultJson Delete(string id)
        {
            var model = GetByID(id);
            if (model == null)
            {
                return new ToResultJson(0, "110201");
            }
            var sysService = new SysArgumentService(_WorkContext);
            var sys = sysService.GetCacheByCompID();
            // A type whose code is still in the company's payment configuration cannot be deleted
            // and returns 110209.
            if (sys.PaymentConfig != null && sys.PaymentConfig.Count > 0 && sys.PaymentConfig.Any(x => x.code == model.PaymentCode) == true)
            {
                return new ToResultJson(0, "110209");
            }
            // The row is not deleted from the repository; it is marked through Remove and saved
            // with Update, and GetAll then filters on IsDelete.
            model.Remove(_WorkContext.User);
            _CustomPaymentTypeRepository.Update(model);

            
            bool iRet = _UnitOfWork.Commit();
            CreateLog(null, model, ActionsType.Delete, I18n.T("支付方式管理", "zh_CN"), "删除支付方式", (iRet ? (byte)1 : (byte)0));
            if(iRet)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");

        }

        /// <summary>
        /// 根据ID获取实体对象
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public CustomPaymentType GetByID(string id)
        {
            // Searches the cached list that excludes deleted rows.
            return GetAll().FirstOrDefault(p => p.Id == id);
        }

        /// <summary>
        /// 获取整个表
        /// </summary>
        /// <returns></returns>
        public List<CustomPaymentType> GetAll(bool includeDelete=false)
        {
            if (includeDelete)
            {
                // With includeDelete the cached list is returned as is, including rows with
                // IsDelete other than 0.
                return GetCacheList();
            }
            else
            {
                return GetCacheList().Where(p => p.IsDelete == 0).ToList(); ;
            }
        }

        #endregion

        #region 缓存
        public void RemoveCacheList()
        {
            // The key is built from the lower-cased company code, e.g. CompCode "ABC" gives
            // "abc:CustomPaymentType:All", and must match the key used in GetCacheList.
            LuckCache.CacheInstance.Remove(string.Format("{0}:CustomPaymentType:All", _WorkContext.CompCode.ToLower()));
        }
        private List<CustomPaymentType> GetCacheList()
        {
            // GetList is passed as the factory for this key, so the repository query runs when the
            // key has nothing to return.
            return LuckCache.CacheInstance.Get(string.Format("{0}:CustomPaymentType:All", _WorkContext.CompCode.ToLower()), () =>
            {
                return GetList();
            });
        }
        private List<CustomPaymentType> GetList()
        {
            // All rows of the current company are loaded, deleted ones included; callers filter on
            // IsDelete.
            return _CustomPaymentTypeRepository.Get(p => p.CompID == _WorkContext.CompID, null, false);
        }
        #endregion

        #region 内部会调用方法

        /// <summary>
        /// 获取已启用的支付方式列表
        /// </summary>
        /// <returns></returns>
        public List<PaymentConfigDto> AllEnablePaymentList()
        {
            var result = new List<PaymentConfigDto>();
            var sysService = new SysArgumentService(_WorkContext);
            SysArgumentsDto sys = sysService.GetCacheByCompID(true);
            if (sys.PaymentConfig != null)
            {
                //对应关系 (010 020 200 300->005)
                if (sys.PaymentConfig.Any(p => p.code == "010" || p.code == "020"||p.code == "200"||p.code == "300"))
                {
                    // Entries are rewritten in place in sys.PaymentConfig, which is the list this
                    // method returns.
                    foreach (var item in sys.PaymentConfig)
                    {
                        if ( item.code == "010" || item.code == "020" ||item.code == "200" || item.code == "300")
                        {
                            item.code = "005";
                            item.name = "扫码";
                            item.icon = "saoma.png";
                        }
                    }
                    // Only one 005 entry is kept, by removing the first one until one is left.
                    // Example: 010, 020 and 300 become three 005 entries, and the first two are
                    // removed.
                    while (sys.PaymentConfig.Count(p => p.code == "005") > 1)
                    {
                        sys.PaymentConfig.Remove(sys.PaymentConfig.FirstOrDefault(p => p.code == "005"));
                    }
                }

                //对应关系 (006 007 008->009)
                if (sys.PaymentConfig.Any(p => p.code == "006" || p.code == "007" || p.code == "008"))
                {
                    foreach (var item in sys.PaymentConfig)
                    {
                        if (item.code == "006" || item.code == "007" || item.code == "008")
                        {
                            item.code = "009";
                            item.name = "油品账户";
                            item.icon = "oilaccount.png";
                        }
                    }
                    while (sys.PaymentConfig.Count(p => p.code == "009") > 1)
                    {
                        sys.PaymentConfig.Remove(sys.PaymentConfig.FirstOrDefault(p => p.code == "009"));
                    }
                    /* 无油品属性权限
                     */
                    if (!_WorkContext.SoftModuleJson.Contains("oils.oilsaccount"))
                    {
                        // Without the oils.oilsaccount module, every 009 entry is dropped from the
                        // result and CloseOilAccountPayMent is called on the argument service.
                        try
                        {
                            sys.PaymentConfig.RemoveAll(p => p.code == "009");
                            sysService.CloseOilAccountPayMent();
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                    }
                }
            }
            // An empty list is returned when the company has no payment config.
            return sys.PaymentConfig ?? result;
        }
        #endregion
    }
}
