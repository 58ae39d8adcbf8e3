/*
 * Keeps each company's staff commission plans: it creates and edits them, removes them through the
 * entity's Remove plus a repository Update, lists them, and turns order lines into staff
 * commission logs. Each write commits through _UnitOfWork and records the action with CreateLog.
 * On success it also drops the company cache key that GetCacheList reads, and
 * IsExistCommissionPlan, the list getters and the plan lookups all read through that key. Plan
 * lookup tries the plan that matches the most fields first, then falls back to plans that leave
 * more fields empty. NewCalculateVenueStaffCommission splits the order's net amount into
 * payment-code ratios, finds a plan for each line and staff member, computes the four amounts,
 * optionally averages them, spreads manually entered amounts, and creates log rows.
 * BatchSyncCommissionPlan only queues a sync task.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Luck.Weixin.Application;
using Luck.Weixin.DTO;
using Newtonsoft.Json;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// _WorkContext, _UnitOfWork and CreateLog are used here without being declared, so they come
    /// through ServiceBase. Every query below is scoped by _WorkContext.CompID, and the cache key
    /// by _WorkContext.CompCode.
    /// </summary>
    public class StaffCommissionPlanService : ServiceBase
    {
        /// <summary>
        /// Loaded once in the constructor from SysArgumentService and never reassigned.
        /// NewCalculateVenueStaffCommission reads its ManyStaffCommissionWay to decide whether
        /// commissions on a line are averaged across staff.
        /// </summary>
        private SysArgumentsDto _SysArguments;
        /// <summary>
        /// Writes go through this repository and are saved by _UnitOfWork.Commit. Most reads go
        /// through the cached list from GetCacheList instead, while Find calls in update and delete
        /// hit the repository directly.
        /// </summary>
        private readonly IStaffCommissionPlanRepository _StaffCommissionPlanRepository;
        /// <summary>
        /// 商品信息仓储
        /// </summary>
        protected readonly IGoodsInfoRepository _GoodsInfoRepository;
        /// <summary>
        /// 提成记录仓储
        /// </summary>
        protected readonly IStaffCommissionLogRepository _StaffCommissionLogRepository;
        /// <summary>
        /// Used only to refuse a new commission plan sync task while an unfinished one exists for
        /// the same company.
        /// </summary>
        private readonly IDoTaskLogRepository _DoTaskLogRepository;

        /// <summary>
        /// 使用Dapper的扩展类
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperHelper;


        /// <summary>
        /// 系统参数
        /// </summary>
        public SysArgumentsDto SysArguments
        {
            // Read-only view of the arguments loaded at construction; a new service instance is
            // the way to see changed arguments.
            get { return _SysArguments; }
        }

        /// <summary>
        /// 类的构造函数
        /// </summary>
        /// <param name="_WorkContext">工作上下文</param>
        public StaffCommissionPlanService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            // The repositories are built on the same write and read contexts of _UnitOfWork, which
            // is the unit whose Commit the write methods call after using them.
            _StaffCommissionPlanRepository = new StaffCommissionPlanRepository<GarvetraDbContext>(_UnitOfWork.Context,_UnitOfWork.ReadContext);
            _GoodsInfoRepository = new GoodsInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            //初始化系统参数
            _SysArguments = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
            _StaffCommissionLogRepository = new StaffCommissionLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // Runs the raw paged SQL in GetAllCommissionPlan against the read connection string,
            // outside the unit of work.
            _GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString);
            _DoTaskLogRepository = new DoTaskLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);

        }

        /// <summary>
        /// 创建一个提成方案
        /// </summary>
        /// <param name="plan"></param>
        /// <returns></returns>
        public ToResultJson CreateCommissionPlan(StaffCommissionPlanInputDto plan)
        {
            // The duplicate test runs against the cached non-deleted plans before anything is
            // built. A hit returns status 0 and writes neither the plan nor a log entry.
            if (IsExistCommissionPlan(plan))
            {
                return new ToResultJson(0, "000000", "提成模板设置重复");
            }

            var staffCommissionPlan = new Domain.Entities.StaffCommissionPlan();

            // ValueInjecter copies every property whose name and type match from the input DTO.
            // The fields set afterwards (Id, CompID and the zeroed amounts) override what it
            // copied.
            staffCommissionPlan.InjectFrom(plan);

            // A new ID is generated when the caller supplies none or "0", so any other
            // caller-given ID is kept.
            if (string.IsNullOrEmpty(plan.Id) || plan.Id == "0")
            {
                staffCommissionPlan.Id = IdWorker.Current.nextId(false);
            }
            // For models 3, 5, 7, 8, 9 and 10 the amounts of the unused commission type are
            // cleared. ComissionType 0 keeps Money, Point and Other and clears Project; any other
            // value keeps Project and clears the rest. For example, model 5 with ComissionType 1
            // and Project 10 stores Project 10 with Money, Point and Other at 0. Models 1, 2, 4
            // and 6 keep whatever was injected.
            if ((staffCommissionPlan.ComissionModel == 3 || staffCommissionPlan.ComissionModel == 5 || staffCommissionPlan.ComissionModel == 7 || staffCommissionPlan.ComissionModel == 8 || staffCommissionPlan.ComissionModel == 9 || staffCommissionPlan.ComissionModel == 10))
            {
                if (staffCommissionPlan.ComissionType == 0)
                {
                    staffCommissionPlan.Project = 0;
                    staffCommissionPlan.ProjectUnit = 0;
                }
                else
                {
                    staffCommissionPlan.Other = 0;
                    staffCommissionPlan.OtherUnit = 0;
                    staffCommissionPlan.Money = 0;
                    staffCommissionPlan.MoneyUnit = 0;
                    staffCommissionPlan.Point = 0;
                    staffCommissionPlan.PointUnit = 0;
                }

                // The Assign* fields follow the same rule, keyed on AssignComissionType from the
                // input. Type 0 keeps AssignMoney, AssignPoint and AssignOther; any other value
                // keeps AssignProject.
                if (plan.AssignComissionType == 0)
                {
                    staffCommissionPlan.AssignProject = 0;
                    staffCommissionPlan.AssignProjectUnit = 0;
                }
                else
                {
                    staffCommissionPlan.AssignMoney = 0;
                    staffCommissionPlan.AssignMoneyUnit = 0;
                    staffCommissionPlan.AssignPoint = 0;
                    staffCommissionPlan.AssignPointUnit = 0;
                    staffCommissionPlan.AssignOther = 0;
                    staffCommissionPlan.AssignOtherUnit = 0;
                }
            }


            // CompID is overwritten from the work context after injection, so a CompID sent in the
            // DTO never decides which company owns the plan.
            staffCommissionPlan.CompID = _WorkContext.CompID;
            staffCommissionPlan.Create(_WorkContext.User);

            _StaffCommissionPlanRepository.Create(staffCommissionPlan);

            // Commit returns a bool that becomes 1 or 0 for both the action log and the response.
            var result = _UnitOfWork.Commit();

            var resultInt = result == true ? 1 : 0;
            // The action is logged whether the commit succeeded or not. The byte flag records the
            // outcome, and the old value is null because nothing existed before.
            CreateLog(null, plan, ActionsType.Add, I18n.T("提成设置"), "添加提成方案", (byte)resultInt);


            if (resultInt == 1)
            {
                // The cache key is dropped only after a successful commit, so the duplicate check
                // and the lookups read a list built after this plan was saved.
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 修改提成方案
        /// </summary>
        /// <param name="plan"></param>
        /// <returns></returns>
        public ToResultJson UpdateCommissionPlan(StaffCommissionPlanInputDto plan)
        {
            // Looked up through the repository rather than the cache. A plan of another company or
            // one with IsDelete set is reported as not found.
            var staffCommissionPlan = _StaffCommissionPlanRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == plan.Id && p.IsDelete == 0);

            if (staffCommissionPlan == null)
            {
                return new ToResultJson(0, "000000", "修改的提成模板未找到");
            }

            // The input carries a non-empty Id here, so IsExistCommissionPlan takes its edit
            // branch and ignores this plan itself when looking for a collision.
            if (IsExistCommissionPlan(plan))
            {
                return new ToResultJson(0, "000000", "提成模板设置重复");
            }
            // A reflection deep copy taken before any field changes is passed to CreateLog as the
            // old value, so the log can show what the update replaced.
            var oldEnt = staffCommissionPlan.DeepCopyByReflect();

            // These five match-key fields are copied for every model. The amount fields below are
            // copied only where the model's case lists them, and the rest keep their stored
            // values.
            staffCommissionPlan.ComissionModel = plan.ComissionModel;
            staffCommissionPlan.MemLevelID = plan.MemLevelID;
            staffCommissionPlan.ShopID = plan.ShopID;
            staffCommissionPlan.StaffClassID = plan.StaffClassID;
            staffCommissionPlan.Remark = plan.Remark;


            // A model value without a case falls through the switch, and only the five key fields
            // above change.
            switch ((ComissionModel)plan.ComissionModel)
            {
                // Models 1 and 2 take only Other and OtherUnit from the input.
                case ComissionModel.Model1: //商品点击+充值点击
                case ComissionModel.Model2: //商品消费+充值消费
                    staffCommissionPlan.Other = plan.Other;
                    staffCommissionPlan.OtherUnit = plan.OtherUnit;
                    break;
                // Model 4 takes Money, Point and Other with their units, and leaves ComissionType
                // and Project as stored.
                case ComissionModel.Model4://销售提成
                                          //第四个模板中的金额，充值+返送金额（现金）（线上），积分，其他（刷卡、扫码、其他等）
                    staffCommissionPlan.Money = plan.Money;
                    staffCommissionPlan.MoneyUnit = plan.MoneyUnit;
                    staffCommissionPlan.Point = plan.Point;
                    staffCommissionPlan.PointUnit = plan.PointUnit;
                    staffCommissionPlan.Other = plan.Other;
                    staffCommissionPlan.OtherUnit = plan.OtherUnit;
                    break;
                case ComissionModel.Model3://商品销售::要求 若选按比例计算 这一块判断 实收金额、会员卡现金收入（充值）、充值赠送（暂时没有）、现金收入（侧栏、储蓄卡、支付宝、微信、其他）、会员卡储值金额（核销）、退款金额（计算佣金时 扣除掉 ），不包括卡上的非现金流水、积分
                case ComissionModel.Model5://商品消费:: 商品预消费和商品消费
                case ComissionModel.Model8://充值卡销售;; 要求 若选按比例计算 这一块判断 实收金额、会员卡现金收入（充值）、充值赠送（暂时没有）、现金收入（侧栏、储蓄卡、支付宝、微信、其他）、退款金额（计算佣金时 扣除掉 ），不包括卡上的非现金流水、积分
                    // Models 3, 5 and 8 copy the full set: goods and goods class keys, both
                    // commission types, the Assign* amounts and the base/deduction settings. They
                    // are then cleared the same way CreateCommissionPlan clears them.
                    staffCommissionPlan.GoodsID = plan.GoodsID;
                    staffCommissionPlan.GoodsClassID = plan.GoodsClassID;
                    staffCommissionPlan.ComissionType = plan.ComissionType;
                    staffCommissionPlan.Money = plan.Money;
                    staffCommissionPlan.MoneyUnit = plan.MoneyUnit;
                    staffCommissionPlan.Point = plan.Point;
                    staffCommissionPlan.PointUnit = plan.PointUnit;
                    staffCommissionPlan.Other = plan.Other;
                    staffCommissionPlan.OtherUnit = plan.OtherUnit;
                    staffCommissionPlan.Project = plan.Project;
                    staffCommissionPlan.ProjectUnit = plan.ProjectUnit;

                    //增加辅助员工提成设置
                    staffCommissionPlan.AssignComissionType = plan.AssignComissionType;
                    staffCommissionPlan.AssignMoney = plan.AssignMoney;
                    staffCommissionPlan.AssignMoneyUnit = plan.AssignMoneyUnit;
                    staffCommissionPlan.AssignOther = plan.AssignOther;
                    staffCommissionPlan.AssignOtherUnit = plan.AssignOtherUnit;
                    staffCommissionPlan.AssignPoint = plan.AssignPoint;
                    staffCommissionPlan.AssignPointUnit = plan.AssignPointUnit;
                    staffCommissionPlan.AssignProject = plan.AssignProject;
                    staffCommissionPlan.AssignProjectUnit = plan.AssignProjectUnit;

                    //增加服务提成设置
                    staffCommissionPlan.ComissionBase = plan.ComissionBase;
                    staffCommissionPlan.DeductCosts = plan.DeductCosts;
                    staffCommissionPlan.DeductCostsUnit = plan.DeductCostsUnit;
                    staffCommissionPlan.AssignComissionBase = plan.AssignComissionBase;
                    staffCommissionPlan.AssignDeductCosts = plan.AssignDeductCosts;
                    staffCommissionPlan.AssignDeductCostsUnit = plan.AssignDeductCostsUnit;

                    // Same rule as in CreateCommissionPlan: type 0 keeps the Money, Point and
                    // Other amounts, and any other type keeps only Project.
                    if (plan.ComissionType == 0)
                    {
                        staffCommissionPlan.Project = 0;
                        staffCommissionPlan.ProjectUnit = 0;
                    }
                    else
                    {
                        staffCommissionPlan.Money = 0;
                        staffCommissionPlan.MoneyUnit = 0;
                        staffCommissionPlan.Point = 0;
                        staffCommissionPlan.PointUnit = 0;
                        staffCommissionPlan.Other = 0;
                        staffCommissionPlan.OtherUnit = 0;
                    }

                    //辅助员工设置
                    if (plan.AssignComissionType == 0)
                    {
                        staffCommissionPlan.AssignProject = 0;
                        staffCommissionPlan.AssignProjectUnit = 0;
                    }
                    else
                    {
                        staffCommissionPlan.AssignMoney = 0;
                        staffCommissionPlan.AssignMoneyUnit = 0;
                        staffCommissionPlan.AssignPoint = 0;
                        staffCommissionPlan.AssignPointUnit = 0;
                        staffCommissionPlan.AssignOther = 0;
                        staffCommissionPlan.AssignOtherUnit = 0;
                    }

                    //判断
                    if (plan.ComissionType == 0 || plan.ProjectUnit == 1)
                    {
                        staffCommissionPlan.ComissionBase = 0;
                        staffCommissionPlan.DeductCosts = 0;
                        staffCommissionPlan.DeductCostsUnit = 0;
                    }
                    // The assigned-staff base and deduction follow the same rule, keyed on
                    // AssignComissionType and AssignProjectUnit.
                    if (plan.AssignComissionType == 0 || plan.AssignProjectUnit == 1)
                    {
                        staffCommissionPlan.AssignComissionBase = 0;
                        staffCommissionPlan.AssignDeductCosts = 0;
                        staffCommissionPlan.AssignDeductCostsUnit = 0;
                    }
                    break;
                // Model 6 copies only the goods keys and the Project and AssignProject amounts,
                // with no type-based clearing.
                case ComissionModel.Model6: //商品预销售
                    staffCommissionPlan.GoodsID = plan.GoodsID;
                    staffCommissionPlan.GoodsClassID = plan.GoodsClassID;
                    staffCommissionPlan.Project = plan.Project;
                    staffCommissionPlan.ProjectUnit = plan.ProjectUnit;
                    staffCommissionPlan.AssignProject = plan.AssignProject;
                    staffCommissionPlan.AssignProjectUnit = plan.AssignProjectUnit;
                    break;
                case ComissionModel.Model7://项目扣卡提成
                case ComissionModel.Model9://预约卡制作
                    // Models 7 and 9 copy the same amount fields as 3, 5 and 8 and clear them the
                    // same way. They skip GoodsClassID and the base/deduction settings.
                    staffCommissionPlan.GoodsID = plan.GoodsID;
                    staffCommissionPlan.ComissionType = plan.ComissionType;
                    staffCommissionPlan.Money = plan.Money;
                    staffCommissionPlan.MoneyUnit = plan.MoneyUnit;
                    staffCommissionPlan.Point = plan.Point;
                    staffCommissionPlan.PointUnit = plan.PointUnit;
                    staffCommissionPlan.Other = plan.Other;
                    staffCommissionPlan.OtherUnit = plan.OtherUnit;
                    staffCommissionPlan.Project = plan.Project;
                    staffCommissionPlan.ProjectUnit = plan.ProjectUnit;

                    //增加辅助员工提成设置
                    staffCommissionPlan.AssignComissionType = plan.AssignComissionType;
                    staffCommissionPlan.AssignMoney = plan.AssignMoney;
                    staffCommissionPlan.AssignMoneyUnit = plan.AssignMoneyUnit;
                    staffCommissionPlan.AssignOther = plan.AssignOther;
                    staffCommissionPlan.AssignOtherUnit = plan.AssignOtherUnit;
                    staffCommissionPlan.AssignPoint = plan.AssignPoint;
                    staffCommissionPlan.AssignPointUnit = plan.AssignPointUnit;
                    staffCommissionPlan.AssignProject = plan.AssignProject;
                    staffCommissionPlan.AssignProjectUnit = plan.AssignProjectUnit;

                    if (plan.ComissionType == 0)
                    {
                        staffCommissionPlan.Project = 0;
                        staffCommissionPlan.ProjectUnit = 0;
                    }
                    else
                    {
                        staffCommissionPlan.Money = 0;
                        staffCommissionPlan.MoneyUnit = 0;
                        staffCommissionPlan.Point = 0;
                        staffCommissionPlan.PointUnit = 0;
                        staffCommissionPlan.Other = 0;
                        staffCommissionPlan.OtherUnit = 0;
                    }

                    //辅助员工设置
                    if (plan.AssignComissionType == 0)
                    {
                        staffCommissionPlan.AssignProject = 0;
                        staffCommissionPlan.AssignProjectUnit = 0;
                    }
                    else
                    {
                        staffCommissionPlan.AssignMoney = 0;
                        staffCommissionPlan.AssignMoneyUnit = 0;
                        staffCommissionPlan.AssignPoint = 0;
                        staffCommissionPlan.AssignPointUnit = 0;
                        staffCommissionPlan.AssignOther = 0;
                        staffCommissionPlan.AssignOtherUnit = 0;
                    }
                    break;
                case ComissionModel.Model10://固定项目扣卡提成
                    // Model 10 behaves like 7 and 9 but also copies GoodsClassID.
                    staffCommissionPlan.GoodsID = plan.GoodsID;
                    staffCommissionPlan.GoodsClassID = plan.GoodsClassID;
                    staffCommissionPlan.ComissionType = plan.ComissionType;
                    staffCommissionPlan.Money = plan.Money;
                    staffCommissionPlan.MoneyUnit = plan.MoneyUnit;
                    staffCommissionPlan.Point = plan.Point;
                    staffCommissionPlan.PointUnit = plan.PointUnit;
                    staffCommissionPlan.Other = plan.Other;
                    staffCommissionPlan.OtherUnit = plan.OtherUnit;
                    staffCommissionPlan.Project = plan.Project;
                    staffCommissionPlan.ProjectUnit = plan.ProjectUnit;

                    //增加辅助员工提成设置
                    staffCommissionPlan.AssignComissionType = plan.AssignComissionType;
                    staffCommissionPlan.AssignMoney = plan.AssignMoney;
                    staffCommissionPlan.AssignMoneyUnit = plan.AssignMoneyUnit;
                    staffCommissionPlan.AssignOther = plan.AssignOther;
                    staffCommissionPlan.AssignOtherUnit = plan.AssignOtherUnit;
                    staffCommissionPlan.AssignPoint = plan.AssignPoint;
                    staffCommissionPlan.AssignPointUnit = plan.AssignPointUnit;
                    staffCommissionPlan.AssignProject = plan.AssignProject;
                    staffCommissionPlan.AssignProjectUnit = plan.AssignProjectUnit;

                    if (plan.ComissionType == 0)
                    {
                        staffCommissionPlan.Project = 0;
                        staffCommissionPlan.ProjectUnit = 0;
                    }
                    else
                    {
                        staffCommissionPlan.Money = 0;
                        staffCommissionPlan.MoneyUnit = 0;
                        staffCommissionPlan.Point = 0;
                        staffCommissionPlan.PointUnit = 0;
                        staffCommissionPlan.Other = 0;
                        staffCommissionPlan.OtherUnit = 0;
                    }

                    //辅助员工设置
                    if (plan.AssignComissionType == 0)
                    {
                        staffCommissionPlan.AssignProject = 0;
                        staffCommissionPlan.AssignProjectUnit = 0;
                    }
                    else
                    {
                        staffCommissionPlan.AssignMoney = 0;
                        staffCommissionPlan.AssignMoneyUnit = 0;
                        staffCommissionPlan.AssignPoint = 0;
                        staffCommissionPlan.AssignPointUnit = 0;
                        staffCommissionPlan.AssignOther = 0;
                        staffCommissionPlan.AssignOtherUnit = 0;
                    }
                    break;
            }

            staffCommissionPlan.Modify(_WorkContext.User);
            // Update is called on the entity returned by Find; it is neither re-created nor
            // re-attached from the DTO.
            _StaffCommissionPlanRepository.Update(staffCommissionPlan);

            var result = _UnitOfWork.Commit();

            var resultInt = result == true ? 1 : 0;
            // Logs the snapshot taken before the edits together with the input DTO, with the
            // commit result as the outcome flag.
            CreateLog(oldEnt, plan, ActionsType.Update, I18n.T("提成设置"), "修改提成方案", (byte)resultInt);


            if (resultInt == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }

            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 删除提成模板
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ToResultJson DeleteCommissionPlan(string id)
        {
            // Uses the same company and IsDelete filter as the update. Deleting an already removed
            // plan returns the not-found message.
            var commissionPlan = _StaffCommissionPlanRepository.Find(p => p.Id == id && p.CompID == _WorkContext.CompID && p.IsDelete == 0);

            if (commissionPlan == null)
            {
                return new ToResultJson(0, "000000", "删除的模板未找到");
            }

            // The entity goes through its own Remove and is then saved with Update, so the row is
            // not taken out of the repository. Every read in this service keeps to IsDelete == 0
            // unless includeDelete is set.
            commissionPlan.Remove(_WorkContext.User);
            _StaffCommissionPlanRepository.Update(commissionPlan);


            var result = _UnitOfWork.Commit();


            var resultInt = result == true ? 1 : 0;
            // Unlike create and update, the log here receives the entity itself as the new value,
            // with no old value.
            CreateLog(null, commissionPlan, ActionsType.Delete, I18n.T("提成设置"), I18n.T("删除提成"), (byte)resultInt);


            if (resultInt == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");
            }

            return new ToResultJson(0, "009902");
        }


        /// <summary>
        /// 判断提成规则是否存在
        /// </summary>
        /// <returns></returns>
        public bool IsExistCommissionPlan(StaffCommissionPlanInputDto plan)
        {
            // Works on the cached non-deleted plans of the company, narrowed to the model being
            // saved.
            var planList = GetAllList().Where(p => p.ComissionModel == plan.ComissionModel);
            // An Id that is empty or "0" means a new plan, so any plan with the same keys
            // collides. Any other Id is treated as an edit of that plan, which is left out of the
            // test. Editing plan A to its own keys returns false, while giving it the keys of plan
            // B returns true. The fields compare with ==, so a stored null and an input empty
            // string do not count as equal.
            if (string.IsNullOrEmpty(plan.Id) || plan.Id == "0") //创建
            {
                return planList.Any(p => p.ShopID == plan.ShopID && p.MemLevelID == plan.MemLevelID
                                         && p.GoodsID == plan.GoodsID && p.StaffClassID == plan.StaffClassID
                                         && p.GoodsClassID == plan.GoodsClassID && p.ComissionModel == plan.ComissionModel);
            }
            else//修改
            {
                return planList.Any(p => p.Id != plan.Id
                                         && p.ShopID == plan.ShopID && p.MemLevelID == plan.MemLevelID
                                         && p.GoodsID == plan.GoodsID && p.StaffClassID == plan.StaffClassID
                                         && p.GoodsClassID == plan.GoodsClassID && p.ComissionModel == plan.ComissionModel);
            }
        }

        /// <summary>
        /// Scoping to the company comes from the cache key and from the CompID filter in the
        /// loader; deleted plans are left out by GetAllList.
        /// </summary>
        public List<Domain.Entities.StaffCommissionPlan> GetPlanListByCompID(byte comissionModel)
        {
            return GetAllList().Where(p => p.ComissionModel == comissionModel).ToList();
        }

        /// <summary>
        /// Models 5, 6 and 7 are the three StaffType values that NewCalculateVenueStaffCommission
        /// assigns to order lines, so this list serves all of its lookups.
        /// </summary>
        public List<Domain.Entities.StaffCommissionPlan> GetGoodsConsumePlanByCompID()
        {
            return GetAllList().Where(p => p.ComissionModel == 5 || p.ComissionModel == 6 || p.ComissionModel == 7).ToList();
        }

        /// <summary>
        /// Returns the non-deleted cached plans of models 3 and 9.
        /// </summary>
        public List<Domain.Entities.StaffCommissionPlan> GetRechargeCountPlanByCompID()
        {
            return GetAllList().Where(p => p.ComissionModel == 3 || p.ComissionModel == 9).ToList();
        }

        /// <summary>
        /// Searches only non-deleted cached plans of the current company, so a deleted or foreign
        /// Id gives null.
        /// </summary>
        public Domain.Entities.StaffCommissionPlan GetCommissionPlanById(string id)
        {
            return GetAllList().FirstOrDefault(p => p.Id == id);
        }

        /// <summary>
        /// 分页获取提成方案
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <param name="comissionModel"></param>
        /// <param name="shopId"></param>
        /// <param name="sort"></param>
        /// <param name="isAsc"></param>
        /// <returns></returns>
        public List<StaffCommissionPlanOutputDto> GetAllCommissionPlan(int page, int rows, out int total, ComissionModel comissionModel, string shopId, string sort = "CreateTime", bool isAsc = false)
        {
            // A derived table joins each plan to its goods, member level, shop, staff class and
            // goods class by id, and the LEFT JOINs keep plans whose keys are empty. The ClassName
            // of tbl_staff_class comes out as GoodsClassName, and that of tbl_goods_class as
            // ClassName.
            var tableName = "(SELECT a.*,b.GoodsName,c.LevelName,d.ShopName,e.ClassName GoodsClassName,f.ClassName from tbl_staff_commission_plan a LEFT JOIN tbl_goods b ON a.GoodsID =  b.Id LEFT JOIN tbl_member_level c ON a.MemLevelID = c.Id LEFT JOIN tbl_shop d ON a.ShopID = d.Id LEFT JOIN tbl_staff_class e ON a.StaffClassID = e.Id LEFT JOIN tbl_goods_class f ON a.GoodsClassID = f.Id) t";



            var strWhere = new StringBuilder();
            // CompID is formatted straight into the condition. The ORDER BY clause is appended to
            // the same builder, so GetPaged receives a condition string that ends with the
            // ordering.
            strWhere.AppendFormat(" CompID = {0} and IsDelete = 0 ", _WorkContext.CompID);
            strWhere.Append(" AND ");

            // Asking for model 7 also returns model 9 plans, matching the shared 7/9 case in
            // UpdateCommissionPlan.
            if (comissionModel == ComissionModel.Model7)
            {
                strWhere.Append(" (ComissionModel = 7 or ComissionModel = 9) ");
            }
            else
            {
                strWhere.AppendFormat(" ComissionModel = {0}", (byte)comissionModel);
            }


            if (!string.IsNullOrEmpty(shopId))
            {
                // Backslashes and single quotes in the shop id are doubled before it is placed
                // inside a quoted MySQL string literal.
                strWhere.AppendFormat(" and ShopID = '{0}'", shopId.Replace("\\", "\\\\").Replace("'", "''"));
            }
            if (!string.IsNullOrEmpty(sort))
            {
                // The sort value must start with a letter or underscore and hold only letters,
                // digits, underscores and dots. For example, "GoodsName" or "t.CreateTime" pass,
                // and anything else is replaced by CreateTime. An empty sort adds no ORDER BY at
                // all.
                if (!Regex.IsMatch(sort, @"^[A-Za-z_][A-Za-z0-9_\.]*$"))
                {
                    sort = "CreateTime";
                }
                strWhere.AppendFormat(" ORDER BY {0} {1}", sort, isAsc == true ? "ASC" : "DESC");
            }

            // The total matching row count comes back through the out parameter, and "*" selects
            // every column of the derived table.
            return _GarvetraDapperHelper.Instance.GetPaged<StaffCommissionPlanOutputDto>(page, rows, tableName, strWhere.ToString(), out total, new string[] { "*" });
        }

        /// <summary>
        /// 获取最匹配的提成方案(按对象): the company's plans of the model, matched by shop, member
        /// level and the object (goods) id, with no staff class
        /// </summary>
        public Domain.Entities.StaffCommissionPlan GetPlanByCondition(string goodsId, ComissionModel comissionModel, string shopid, string levelid)
        {
            // Staff class and goods class are passed as empty strings. The equality tiers of the
            // lookup therefore match only plans whose StaffClassID and GoodsClassID are the empty
            // string, while the IsNullOrEmpty tiers accept null as well. Models 1, 2 and 4 ignore
            // goodsId entirely.
            return GetPlanByCondition(GetPlanListByCompID((byte)comissionModel), comissionModel, shopid, levelid, string.Empty, goodsId, string.Empty);
        }

        /// <summary>
        /// Models 1, 2 and 4 use the lookup that never checks ComissionModel, so planList must
        /// already hold only that model's plans. The other models pass their number and filter
        /// planList themselves, which lets a mixed list such as GetGoodsConsumePlanByCompID work. A
        /// model value without a case returns null.
        /// </summary>
        public Domain.Entities.StaffCommissionPlan GetPlanByCondition(List<Domain.Entities.StaffCommissionPlan> planList, ComissionModel comissionModel, string shopid, string levelid, string staffclassid, string goodsId = "", string goodsclassid = "")
        {
            Domain.Entities.StaffCommissionPlan plan = null;
            switch (comissionModel)
            {
                case ComissionModel.Model1:
                case ComissionModel.Model2:
                case ComissionModel.Model4:
                    plan = GetPlanByParams(planList, shopid, levelid, staffclassid);
                    break;
                case ComissionModel.Model3:
                    plan = GetPlanByParams(planList, 3, shopid, levelid, staffclassid, goodsId, goodsclassid);
                    break;
                case ComissionModel.Model5:
                    plan = GetPlanByParams(planList, 5, shopid, levelid, staffclassid, goodsId, goodsclassid);
                    break;
                case ComissionModel.Model6:
                    plan = GetPlanByParams(planList, 6, shopid, levelid, staffclassid, goodsId, goodsclassid);
                    break;
                case ComissionModel.Model7:
                    plan = GetPlanByParams(planList, 7, shopid, levelid, staffclassid, goodsId, goodsclassid);
                    break;
                case ComissionModel.Model8:
                    plan = GetPlanByParams(planList, 8, shopid, levelid, staffclassid, goodsId, goodsclassid);
                    break;
                case ComissionModel.Model9:
                    plan = GetPlanByParams(planList, 9, shopid, levelid, staffclassid, goodsId, goodsclassid);
                    break;
                case ComissionModel.Model10:
                    plan = GetPlanByParams(planList, 10, shopid, levelid, staffclassid, goodsId, goodsclassid);
                    break;
            }
            return plan;
        }

        /// <summary>
        /// For each order line it merges the order-level staff into the line's staff, creates one
        /// log per staff member, fills the amounts from a matched plan or a manual amount, and then
        /// averages or redistributes them. member and each staff entity are dereferenced for every
        /// log, so they must exist whenever a line has staff. No Commit is called here; rows are
        /// only handed to _StaffCommissionLogRepository.Create.
        /// </summary>
        public void NewCalculateVenueStaffCommission(Domain.Entities.OrderLog model, List<OrderStaffCommissionDto> inputStaffs, List<VenueOrderDetailInputDto> inputDetails, List<OrderPaymentDto> payments, Domain.Entities.MemCard member)
        {
            // Fetched once per call; this list of model 5, 6 and 7 plans is reused for every line
            // and staff member.
            var list = new StaffCommissionPlanService(_WorkContext).GetGoodsConsumePlanByCompID();

            var staffInfoService = new StaffInfoService(_WorkContext);

            // A second instance on the same work context. It reads the same cached plans and does
            // the lookups and amount calculations in the loops below.
            StaffCommissionPlanService StaffCommissionPlanService = new StaffCommissionPlanService(_WorkContext);

            ////现金
            var cashRatio = 0m;
            var rechargeSendRatio = 0m;
            var otherRatio = 0m;

            // The net amount is DiscountMoney minus the activity, zero, single and coupon amounts.
            // When it is not positive, all three ratios stay 0, and every proportional (unit 0)
            // amount below comes out 0.
            if ((model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount - model.CouponAmount) > 0)
            {
                if (payments.Any(p => p.PaymentCode == "002"))
                {
                    // The ratio uses the first payment with code "002". For example, with a net
                    // amount of 100 and a "002" payment of 60, cashRatio is 0.6 before
                    // CommonUtil.Precision with 4.
                    cashRatio = CommonUtil.Precision(payments.FirstOrDefault(p => p.PaymentCode == "002").PayAmount / (model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount - model.CouponAmount), 4);
                }
                if (payments.Any(p => p.PaymentCode == "003"))
                {
                    rechargeSendRatio = CommonUtil.Precision(payments.FirstOrDefault(p => p.PaymentCode == "003").PayAmount / (model.DiscountMoney - model.ActivityAmount - model.ZeroAmount - model.SingleAmount - model.CouponAmount), 4);
                }
                if (payments.Any(p => p.PaymentCode != "002" && p.PaymentCode != "003"))
                {
                    // This ratio is the remainder after the other two, not the sum of the
                    // remaining payments, and it is set only when some payment has another code.
                    // With 0.6 and 0.3 above it becomes 0.1.
                    otherRatio = 1 - cashRatio - rechargeSendRatio;
                }
            }

            //多个员工提成
            List<Domain.Entities.StaffCommissionLog> staffCommissionLogs = new List<Domain.Entities.StaffCommissionLog>();

            foreach (var detail in inputDetails)
            {
                List<Domain.Entities.StaffCommissionLog> currStaffCommissionLogs = new List<Domain.Entities.StaffCommissionLog>();
                // With order-level staff present, lines of GoodsType 3 lose their staff entirely.
                // Every other line gains each order-level staff member not already on it. The
                // added copies carry only StaffId and Remark, so their CommissionMoney is 0 and
                // their amounts come from the plan. This changes the caller's detail objects.
                if (inputStaffs != null && inputStaffs.Any())
                {
                    if (detail.GoodsType == 3) // 优惠券购买不计算开卡提成
                    {
                        detail.Staffs = null;
                    }
                    else
                    {
                        if (detail.Staffs == null)
                        {
                            detail.Staffs = new List<OrderStaffCommissionDto>();
                        }
                        foreach (var item in inputStaffs)
                        {
                            if (!detail.Staffs.Any(p => p.StaffId == item.StaffId))
                            {
                                detail.Staffs.Add(new OrderStaffCommissionDto() { StaffId = item.StaffId, Remark = item.Remark });
                            }
                        }
                    }
                }
                if (detail.Staffs != null && detail.Staffs.Any())
                {
                    foreach (var staff in detail.Staffs)
                    {
                        // The staff record supplies ClassId, which becomes the log's ClassID and
                        // the staff-class key of the plan lookup.
                        var staffEntity = staffInfoService.GetByID(staff.StaffId);
                        Domain.Entities.StaffCommissionLog dic = new Domain.Entities.StaffCommissionLog()
                        {
                            Id = IdWorker.Current.nextId(false),
                            GoodsID = detail.GoodsID,
                            ClassID = staffEntity.ClassId,
                            LevelID = member.LevelID,
                            OrderCode = model.BillCode,
                            StaffID = staffEntity.Id,
                            ShopID = model.ShopID
                        };

                        var typeStr = "";
                        // The log's StaffType is also cast to ComissionModel for the lookup. Count
                        // lines use 6, Combo lines use 7, and every other goods type uses 5, so
                        // only models 5, 6 and 7 can ever match.
                        switch ((OrderDetailGoodsTypeEnum)detail.GoodsType)
                        {
                            case OrderDetailGoodsTypeEnum.Count:
                                dic.StaffType = 6; //计次消费
                                typeStr = I18n.T("计次消费");
                                break;
                            case OrderDetailGoodsTypeEnum.Combo:
                                dic.StaffType = 7; //套餐销售
                                typeStr = I18n.T("套餐消费");
                                break;
                            default: //商品消费
                                dic.StaffType = 5;
                                typeStr = I18n.T("商品消费");
                                break;
                        }
                        var classId = "";
                        // Non-combo lines look up their goods class so goods-class plans can
                        // match. Combo lines pass an empty class id.
                        if (detail.GoodsType != (byte)OrderDetailGoodsTypeEnum.Combo)
                        {
                            classId = _GoodsInfoRepository.Single(p => p.Id == detail.GoodsID && p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.IsGift == 0, true).GoodsClass;
                        }
                        var plan = StaffCommissionPlanService.GetPlanByCondition(list, (ComissionModel)dic.StaffType, model.ShopID, member.LevelID, staffEntity.ClassId, detail.GoodsID, classId);

                        // For example, a line with TotalMoney 100, DiscountAmount 10 and
                        // CouponAmount 5 gives finalPrice 85.
                        var finalPrice = detail.TotalMoney - detail.DiscountAmount - detail.CouponAmount; //总金额-人工折扣-优惠券

                        decimal money = 0;
                        decimal point = 0;
                        decimal other = 0;
                        decimal project = 0;

                        // A positive CommissionMoney on the line's staff entry replaces any plan
                        // amount and is stored entirely as Project.
                        if (staff.CommissionMoney > 0) //以最大值为标准
                        {
                            project = staff.CommissionMoney;
                        }
                        else if (plan != null)
                        {
                            switch ((OrderDetailGoodsTypeEnum)detail.GoodsType)
                            {
                                case OrderDetailGoodsTypeEnum.Count:
                                    // Count lines pass unit 1 whatever the plan says, so the
                                    // result is plan.Project times Number with no price involved.
                                    // For example, Project 8 and Number 3 give 24, even for a plan
                                    // whose ComissionType is 0.
                                    project = StaffCommissionPlanService.CaculateProjectCommission(0, detail.Number, plan.Project, 1);
                                    break;
                                case OrderDetailGoodsTypeEnum.Combo:
                                    // Combo lines and all other goods types share the same rule.
                                    // ComissionType 0 splits finalPrice by payment ratio into
                                    // Money, Point and Other, type 1 puts it all in Project, and
                                    // any other type leaves every amount 0.
                                    switch (plan.ComissionType)
                                    {
                                        case 0:
                                            if (payments.Any(p => p.PaymentCode == "002"))
                                            {
                                                // For example, finalPrice 85 times cashRatio 0.6
                                                // gives 51, and plan.Money 10 at unit 0 gives 5.1
                                                // before CommonUtil.Precision with 0.
                                                money = StaffCommissionPlanService.CaculateCommission(finalPrice * cashRatio, detail.Number, plan.Money, plan.MoneyUnit);
                                            }
                                            if (payments.Any(p => p.PaymentCode == "003"))
                                            {
                                                point = StaffCommissionPlanService.CaculateCommission(finalPrice * rechargeSendRatio, detail.Number, plan.Point, plan.PointUnit);
                                            }
                                            // Other is computed when some payment has another code
                                            // or when the line carries a coupon. With otherRatio 0
                                            // a unit 0 plan still yields 0, but a unit 1 plan
                                            // yields Other times Number.
                                            if (payments.Any(p => p.PaymentCode != "002" && p.PaymentCode != "003") || detail.CouponAmount > 0)
                                            {
                                                other = StaffCommissionPlanService.CaculateCommission(finalPrice * otherRatio, detail.Number, plan.Other, plan.OtherUnit);
                                            }
                                            break;
                                        case 1:
                                            project = StaffCommissionPlanService.CaculateProjectCommission(finalPrice, detail.Number, plan.Project, plan.ProjectUnit);
                                            break;
                                    }
                                    break;
                                default:
                                    switch (plan.ComissionType)
                                    {
                                        case 0:
                                            if (payments.Any(p => p.PaymentCode == "002"))
                                            {
                                                money = StaffCommissionPlanService.CaculateCommission(finalPrice * cashRatio, detail.Number, plan.Money, plan.MoneyUnit);
                                            }
                                            if (payments.Any(p => p.PaymentCode == "003"))
                                            {
                                                point = StaffCommissionPlanService.CaculateCommission(finalPrice * rechargeSendRatio, detail.Number, plan.Point, plan.PointUnit);
                                            }
                                            if (payments.Any(p => p.PaymentCode != "002" && p.PaymentCode != "003") || detail.CouponAmount > 0)
                                            {
                                                other = StaffCommissionPlanService.CaculateCommission(finalPrice * otherRatio, detail.Number, plan.Other, plan.OtherUnit);
                                            }
                                            break;
                                        case 1:
                                            project = StaffCommissionPlanService.CaculateProjectCommission(finalPrice, detail.Number, plan.Project, plan.ProjectUnit);
                                            break;
                                    }
                                    break;
                            }
                        }
                        // Without a manual amount and without a matching plan, all four amounts
                        // stay 0, and the remark records that no template was found.
                        dic.Money = money;
                        dic.Point = point;
                        dic.Other = other;
                        dic.Project = project;

                        dic.Create(_WorkContext.User);

                        //备注
                        if (_SysArguments.ManyStaffCommissionWay == 1 && inputStaffs != null && inputStaffs.Count > 1)
                        {
                            dic.Remark = string.Format("{0}{1}，备注：{2}", typeStr, "平均计算", staff.Remark);
                        }
                        else if (staff.CommissionMoney > 0)
                        {
                            dic.Remark = string.Format("{0}{1}，备注：{2}", typeStr, string.Empty, staff.Remark);
                        }
                        else
                        {
                            dic.Remark = string.Format("{0}{1}，备注：{2}", typeStr, plan != null ? "" : "：未找到匹配模版", staff.Remark);
                        }
                        currStaffCommissionLogs.Add(dic);
                    }

                    // In averaging mode, every log on the line receives the components of the
                    // line's largest log divided by the number of logs. For example, with three
                    // staff whose largest log has Money 90, each log gets Money 30 after
                    // CommonUtil.Precision with 5.
                    if (_SysArguments.ManyStaffCommissionWay == 1 && currStaffCommissionLogs.Count > 0)
                    {
                        // OrderByDescending is stable, so on a tie in the total, the earlier staff
                        // member's log supplies the components.
                        var maxCommission = currStaffCommissionLogs.OrderByDescending(p => p.Money + p.Point + p.Project + p.Other).FirstOrDefault();
                        decimal pcMoney = 0;
                        decimal pcPoint = 0;
                        decimal pcOther = 0;
                        decimal pcProject = 0;

                        pcMoney = maxCommission.Money > 0 ? CommonUtil.Precision(maxCommission.Money / currStaffCommissionLogs.Count, 5) : 0;
                        pcPoint = maxCommission.Point > 0 ? CommonUtil.Precision(maxCommission.Point / currStaffCommissionLogs.Count, 5) : 0;
                        pcOther = maxCommission.Other > 0 ? CommonUtil.Precision(maxCommission.Other / currStaffCommissionLogs.Count, 5) : 0;
                        pcProject = maxCommission.Project > 0 ? CommonUtil.Precision(maxCommission.Project / currStaffCommissionLogs.Count, 5) : 0;

                        currStaffCommissionLogs.ForEach(p =>
                        {
                            p.Money = pcMoney;
                            p.Point = pcPoint;
                            p.Other = pcOther;
                            p.Project = pcProject;

                            // Logs of staff who have a positive CommissionMoney in the order-level
                            // list are held back for redistribution across lines. All other logs
                            // are created at once.
                            if (inputStaffs == null || !inputStaffs.Any(s => s.StaffId == p.StaffID && s.CommissionMoney > 0))
                            {
                                _StaffCommissionLogRepository.Create(p);
                            }
                            else
                            {
                                staffCommissionLogs.Add(p);
                            }
                        });
                    }
                    else
                    {
                        currStaffCommissionLogs.ForEach(p =>
                        {
                            // Same split between immediate creation and the held list as in
                            // averaging mode, with each log's own amounts unchanged.
                            if (inputStaffs == null || !inputStaffs.Any(s => s.StaffId == p.StaffID && s.CommissionMoney > 0))
                            {
                                _StaffCommissionLogRepository.Create(p);
                            }
                            else
                            {
                                staffCommissionLogs.Add(p);
                            }
                        });
                    }
                }
            }

            if (inputStaffs != null)
            {
                // The held list can be non-empty only when some order-level staff member has a
                // positive CommissionMoney, so this check covers every held log.
                if (inputStaffs.Any(p => p.CommissionMoney > 0))
                {
                    foreach (var item in inputStaffs.Where(p => p.CommissionMoney > 0))
                    {
                        // index counts through this staff member's held logs, so the last one can
                        // take whatever remains after the others.
                        var index = 0;
                        if (item.CommissionMoney > 0 && staffCommissionLogs.Any())
                        {
                            // Totals and counts span this staff member's held logs from every
                            // line, so the manual amount is spread over the whole order.
                            var totalMoney = staffCommissionLogs.Where(p => p.StaffID == item.StaffId).Sum(p => { return p.Money + p.Point + p.Other + p.Project; });
                            var number = staffCommissionLogs.Where(p => p.StaffID == item.StaffId).Count();
                            if (number == 0)
                            {
                                // A staff member with a manual amount but no held logs gets
                                // nothing from this pass.
                                continue;
                            }
                            if (totalMoney == 0)
                            {
                                // An equal split. For example, 100 over 3 logs gives 33.33333 to
                                // the first two (CommonUtil.Precision with 5) and 100 − 66.66666 =
                                // 33.33334 to the last.
                                var pjz = CommonUtil.Precision(item.CommissionMoney / number, 5);
                                staffCommissionLogs.ForEach(p =>
                                {
                                    if (p.StaffID == item.StaffId)
                                    {
                                        index++;
                                        p.Money = 0;
                                        p.Project = 0;
                                        p.Other = 0;
                                        if (index == number)
                                        {
                                            // The last log takes the remainder, so the parts add
                                            // up exactly to CommissionMoney.
                                            p.Project = item.CommissionMoney - pjz * (number - 1);
                                        }
                                        else
                                        {
                                            p.Project = pjz;
                                        }
                                    }
                                });
                            }
                            else
                            {
                                decimal totalCommission = 0;
                                staffCommissionLogs.ForEach(p =>
                                {
                                    if (p.StaffID == item.StaffId)
                                    {
                                        index++;
                                        if (index == number)
                                        {
                                            // The last log takes CommissionMoney minus what was
                                            // already handed out, so the shares sum exactly to the
                                            // manual amount.
                                            p.Project = item.CommissionMoney - totalCommission;
                                        }
                                        else
                                        {
                                            // The share is proportional to the log's current
                                            // total, read before Project is overwritten. For
                                            // example, with logs worth 30 and 10 and a manual
                                            // amount of 100, the first gets 75 and the last gets
                                            // 100 − 75 = 25.
                                            p.Project = CommonUtil.Precision((item.CommissionMoney * (p.Money + p.Point + p.Other + p.Project) / totalMoney), 5);
                                            totalCommission += p.Project;
                                        }
                                        p.Money = 0;
                                        p.Point = 0;
                                        p.Other = 0;
                                    }
                                });
                            }
                        }
                    }
                    // Held logs are created only after every manual amount has been spread, so
                    // each row is written once with its final Project.
                    staffCommissionLogs.ForEach(p =>
                    {
                        _StaffCommissionLogRepository.Create(p);
                    });
                }
            }
        }

        /// <summary>
        /// 计次和项目销售：项目提成
        /// </summary>
        /// <param name="totalMoney">商品金额</param>
        /// <param name="number">商品数量</param>
        /// <param name="commissionRate">员工提成设置的比例值</param>
        /// <param name="unit">员工提成设置的单位</param>
        /// <returns></returns>
        public decimal CaculateCommission(decimal totalMoney, decimal number, decimal commissionRate, int unit)
        {
            // Unit 0 takes commissionRate as a percent of totalMoney, giving 0 when totalMoney is
            // not positive. Unit 1 gives commissionRate times number and ignores the amount, and
            // any other unit gives 0. For example, 200 at 5 and unit 0 gives 10, while rate 3,
            // number 2 and unit 1 give 6. The result then passes through CommonUtil.Precision with
            // 0.
            decimal result = 0;
            switch (unit)
            {
                case 0: // 按比例
                    if (totalMoney > 0)
                    {
                        result = totalMoney * commissionRate / 100;
                    }
                    break;
                case 1:
                    result = commissionRate * number;
                    break;

            }
            return CommonUtil.Precision(result, 0);
        }

        /// <summary>
        /// 计次和项目销售：项目提成
        /// </summary>
        /// <param name="totalMoney">商品金额</param>
        /// <param name="number">商品数量</param>
        /// <param name="commissionRate">员工提成设置的比例值</param>
        /// <param name="comissionGuideConfigModel">员工提成设置的单位</param>
        /// <returns></returns>
        public decimal CaculateProjectCommission(decimal totalMoney, decimal number, decimal commissionRate, int comissionGuideConfigModel, AddInComissionBaseDto addInComissionBase = null)
        {
            // Works like CaculateCommission, except that in unit 0 an optional base first reduces
            // the amount the percentage is taken of.
            decimal result = 0;
            switch (comissionGuideConfigModel)
            {
                case 0: // 按比例
                    if (totalMoney > 0)
                    {
                        // Without a base, or with IsValid false, the plain percentage of
                        // totalMoney applies. A valid base whose ComissionBase is neither 0 nor 1
                        // leaves the result at 0.
                        if (addInComissionBase != null && addInComissionBase.IsValid)
                        {
                            if (addInComissionBase.ComissionBase == 0)
                            {
                                // ComissionBase 0 deducts DeductCosts percent of the amount. For
                                // example, 200 with DeductCosts 10 leaves 180, and a rate of 5
                                // gives 9. A negative remainder is treated as 0.
                                decimal temp = totalMoney * addInComissionBase.DeductCosts / 100;
                                temp = totalMoney - temp;
                                temp = temp < 0 ? 0 : temp;
                                result = temp * commissionRate / 100;
                            }
                            else if (addInComissionBase.ComissionBase == 1)
                            {
                                // ComissionBase 1 deducts XPrice per unit. For example, 200 − 30 ×
                                // 2 = 140, and a rate of 5 gives 7. A negative remainder becomes
                                // 0.
                                decimal temp = totalMoney - (addInComissionBase.XPrice * number);
                                temp = temp < 0 ? 0 : temp;
                                result = temp * commissionRate / 100;
                            }
                        }
                        else
                        {
                            result = totalMoney * commissionRate / 100;
                        }

                    }
                    break;
                case 1:
                    result = commissionRate * number;
                    break;
            }
            return CommonUtil.Precision(result, 0);
        }



        #region 获取缓存
        /// <summary>
        /// 获取全部提成方案
        /// </summary>
        /// <returns></returns>
        public List<Domain.Entities.StaffCommissionPlan> GetAllList(bool includeDelete = false)
        {
            // With includeDelete set, the cached list comes back as GetCacheList returns it,
            // deleted plans included. Otherwise a new filtered list is built.
            if (includeDelete)
            {
                return GetCacheList();
            }

            return GetCacheList().Where(p => p.IsDelete == 0).ToList();
        }

        /// <summary>
        /// 删除提成方案缓存数据
        /// </summary>
        public void RemoveCacheList()
        {
            // The key must be built exactly as in GetCacheList: the lower-cased company code with
            // the same suffix. A mismatch would leave the cached list in place after writes.
            LuckCache.CacheInstance.Remove($"{_WorkContext.CompCode.ToLower()}:CommissionPlan:All");
        }

        public List<Domain.Entities.StaffCommissionPlan> GetCompCommissionPlanList()
        {
            // Reads the repository directly and skips the cache. The third argument differs from
            // the cache loader's.
            return _StaffCommissionPlanRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0, null, true).ToList();
        }

        private List<Domain.Entities.StaffCommissionPlan> GetCacheList()
        {
            // The loader filters only by company, so deleted plans are cached as well and left out
            // later by GetAllList.
            return LuckCache.CacheInstance.Get($"{_WorkContext.CompCode.ToLower()}:CommissionPlan:All", () =>
            {
                return _StaffCommissionPlanRepository.Get(p => p.CompID == _WorkContext.CompID, null, false);
            });
        }
        #endregion

        /// <summary>
        /// 获取最匹配的提成方案(技师模板)
        /// </summary>
        /// <param name="planList"></param>
        /// <param name="shopid"></param>
        /// <param name="levelid"></param>
        /// <param name="staffclassid"></param>
        /// <returns></returns>
        private static Domain.Entities.StaffCommissionPlan GetPlanByParams(List<Domain.Entities.StaffCommissionPlan> planList, string shopid, string levelid, string staffclassid)
        {
            Domain.Entities.StaffCommissionPlan plan = null;
            // Each tier demands an empty GoodsID, and the tiers run from most to least specific.
            // The order is shop + level + staff class, then shop + level, level + staff class,
            // shop + staff class, level alone, shop alone, staff class alone, and finally a plan
            // with all of them empty. Tiers after the first also require the unmatched fields to
            // be empty. ComissionModel is never checked, and the first plan in list order wins
            // within a tier.
            plan = planList.FirstOrDefault(p => p.ShopID == shopid && p.MemLevelID == levelid && p.StaffClassID == staffclassid && string.IsNullOrEmpty(p.GoodsID));
            if (plan != null)
            {
                return plan;
            }
            plan = planList.FirstOrDefault(p => p.ShopID == shopid && p.MemLevelID == levelid && string.IsNullOrEmpty(p.GoodsID) && string.IsNullOrEmpty(p.StaffClassID));
            if (plan != null)
            {
                return plan;
            }
            plan = planList.FirstOrDefault(p => p.MemLevelID == levelid && p.StaffClassID == staffclassid && string.IsNullOrEmpty(p.GoodsID) && string.IsNullOrEmpty(p.ShopID));
            if (plan != null)
            {
                return plan;
            }
            plan = planList.FirstOrDefault(p => p.ShopID == shopid && p.StaffClassID == staffclassid && string.IsNullOrEmpty(p.GoodsID) && string.IsNullOrEmpty(p.MemLevelID));
            if (plan != null)
            {
                return plan;
            }
            plan = planList.FirstOrDefault(p => string.IsNullOrEmpty(p.ShopID) && p.MemLevelID == levelid && string.IsNullOrEmpty(p.StaffClassID) && string.IsNullOrEmpty(p.GoodsID));
            if (plan != null)
            {
                return plan;
            }
            plan = planList.FirstOrDefault(p => p.ShopID == shopid && string.IsNullOrEmpty(p.MemLevelID) && string.IsNullOrEmpty(p.StaffClassID) && string.IsNullOrEmpty(p.GoodsID));
            if (plan != null)
            {
                return plan;
            }
            plan = planList.FirstOrDefault(p => string.IsNullOrEmpty(p.ShopID) && string.IsNullOrEmpty(p.MemLevelID) && p.StaffClassID == staffclassid && string.IsNullOrEmpty(p.GoodsID));
            if (plan != null)
            {
                return plan;
            }
            plan = planList.FirstOrDefault(p => string.IsNullOrEmpty(p.ShopID) && string.IsNullOrEmpty(p.MemLevelID) && string.IsNullOrEmpty(p.StaffClassID) && string.IsNullOrEmpty(p.GoodsID));
            return plan;
        }

        /// <summary>
        /// 获取最匹配的提成方案(商品模板)
        /// </summary>
        /// <param name="planList"></param>
        /// <param name="shopid"></param>
        /// <param name="levelid"></param>
        /// <param name="staffclassid"></param>
        /// <returns></returns>
        private static Domain.Entities.StaffCommissionPlan GetPlanByParams(List<Domain.Entities.StaffCommissionPlan> planList, byte commissionModel, string shopid, string levelid, string staffclassid, string goodsId, string goodsclassid)
        {
            Domain.Entities.StaffCommissionPlan plan = null;
            // The model is checked in every tier over five keys: shop, member level, staff class,
            // goods and goods class. The 32 tiers go from all five equal, to four equal with one
            // empty, three, two and one, and finally all five empty. A plan that matches more keys
            // therefore wins over a broader one. Within each group, shop tiers tend to come first,
            // and list order breaks ties.
            plan = planList.FirstOrDefault(p => p.ComissionModel == commissionModel && p.ShopID == shopid && p.MemLevelID == levelid && p.StaffClassID == staffclassid && p.GoodsID == goodsId && p.GoodsClassID == goodsclassid);
            if (plan != null)
            {
                return plan;
            }
            plan = planList.FirstOrDefault(p => p.ComissionModel == commissionModel && p.ShopID == shopid && p.GoodsID == goodsId && p.StaffClassID == staffclassid && p.GoodsClassID == goodsclassid && string.IsNullOrEmpty(p.MemLevelID));
            if (plan != null)
            {
                return plan;
            }
            plan = planList.FirstOrDefault(p => p.ComissionModel == commissionModel && p.ShopID == shopid && p.MemLevelID == levelid && p.GoodsID == goodsId && p.GoodsClassID == goodsclassid && string.IsNullOrEmpty(p.StaffClassID));
            if (plan != null)
            {
                return plan;
            }

            plan = planList.FirstOrDefault(p => p.ComissionModel == commissionModel && p.ShopID == shopid && p.MemLevelID == levelid && p.GoodsClassID == goodsclassid && p.StaffClassID == staffclassid && string.IsNullOrEmpty(p.GoodsID));
            if (plan != null)
            {
                return plan;
            }
            plan = planList.FirstOrDefault(p => p.ComissionModel == commissionModel && p.ShopID == shopid && p.MemLevelID == levelid && p.GoodsID == goodsId && p.StaffClassID == staffclassid && string.IsNullOrEmpty(p.GoodsClassID));
            if (plan != null)
            {
                return plan;
            }
            plan = planList.FirstOrDefault(p => p.ComissionModel == commissionModel && p.GoodsClassID == goodsclassid && p.MemLevelID == levelid && p.GoodsID == goodsId && p.StaffClassID == staffclassid && string.IsNullOrEmpty(p.ShopID));
            if (plan != null)
            {
                return plan;
            }
            plan = planList.FirstOrDefault(p => p.ComissionModel == commissionModel && p.ShopID == shopid && p.GoodsID == goodsId && p.GoodsClassID == goodsclassid && string.IsNullOrEmpty(p.StaffClassID) && string.IsNullOrEmpty(p.MemLevelID));
            if (plan != null)
            {
                return plan;
            }
            plan = planList.FirstOrDefault(p => p.ComissionModel == commissionModel && p.ShopID == shopid && p.GoodsClassID == goodsclassid && p.StaffClassID == staffclassid && string.IsNullOrEmpty(p.GoodsID) && string.IsNullOrEmpty(p.MemLevelID));
            if (plan != null)
            {
                return plan;
            }


            plan = planList.FirstOrDefault(p => p.ComissionModel == commissionModel && p.ShopID == shopid && p.GoodsID == goodsId && p.StaffClassID == staffclassid && string.IsNullOrEmpty(p.GoodsClassID) && string.IsNullOrEmpty(p.MemLevelID));
            if (plan != null)
            {
                return plan;
            }
            plan = planList.FirstOrDefault(p => p.ComissionModel == commissionModel && p.GoodsClassID == goodsclassid && p.GoodsID == goodsId && p.StaffClassID == staffclassid && string.IsNullOrEmpty(p.ShopID) && string.IsNullOrEmpty(p.MemLevelID));
            if (plan != null)
            {
                return plan;
            }
            plan = planList.FirstOrDefault(p => p.ComissionModel == commissionModel && p.ShopID == shopid && p.GoodsClassID == goodsclassid && p.MemLevelID == levelid && string.IsNullOrEmpty(p.GoodsID) && string.IsNullOrEmpty(p.StaffClassID));
            if (plan != null)
            {
                return plan;
            }
            plan = planList.FirstOrDefault(p => p.ComissionModel == commissionModel && p.ShopID == shopid && p.GoodsID == goodsId && p.MemLevelID == levelid && string.IsNullOrEmpty(p.GoodsClassID) && string.IsNullOrEmpty(p.StaffClassID));
            if (plan != null)
            {
                return plan;
            }
            plan = planList.FirstOrDefault(p => p.ComissionModel == commissionModel && p.GoodsClassID == goodsclassid && p.GoodsID == goodsId && p.MemLevelID == levelid && string.IsNullOrEmpty(p.ShopID) && string.IsNullOrEmpty(p.StaffClassID));
            if (plan != null)
            {
                return plan;
            }
            plan = planList.FirstOrDefault(p => p.ComissionModel == commissionModel && p.ShopID == shopid && p.StaffClassID == staffclassid && p.MemLevelID == levelid && string.IsNullOrEmpty(p.GoodsClassID) && string.IsNullOrEmpty(p.GoodsID));
            if (plan != null)
            {
                return plan;
            }
            plan = planList.FirstOrDefault(p => p.ComissionModel == commissionModel && p.GoodsClassID == goodsclassid && p.StaffClassID == staffclassid && p.MemLevelID == levelid && string.IsNullOrEmpty(p.ShopID) && string.IsNullOrEmpty(p.GoodsID));
            if (plan != null)
            {
                return plan;
            }
            plan = planList.FirstOrDefault(p => p.ComissionModel == commissionModel && p.GoodsID == goodsId && p.StaffClassID == staffclassid && p.MemLevelID == levelid && string.IsNullOrEmpty(p.ShopID) && string.IsNullOrEmpty(p.GoodsClassID));
            if (plan != null)
            {
                return plan;
            }

            plan = planList.FirstOrDefault(p => p.ComissionModel == commissionModel && p.ShopID == shopid && p.GoodsClassID == goodsclassid && string.IsNullOrEmpty(p.GoodsID) && string.IsNullOrEmpty(p.StaffClassID) && string.IsNullOrEmpty(p.MemLevelID));
            if (plan != null)
            {
                return plan;
            }
            plan = planList.FirstOrDefault(p => p.ComissionModel == commissionModel && p.ShopID == shopid && p.GoodsID == goodsId && string.IsNullOrEmpty(p.GoodsClassID) && string.IsNullOrEmpty(p.StaffClassID) && string.IsNullOrEmpty(p.MemLevelID));
            if (plan != null)
            {
                return plan;
            }
            plan = planList.FirstOrDefault(p => p.ComissionModel == commissionModel && p.ShopID == shopid && p.StaffClassID == staffclassid && string.IsNullOrEmpty(p.GoodsClassID) && string.IsNullOrEmpty(p.MemLevelID) && string.IsNullOrEmpty(p.GoodsID));
            if (plan != null)
            {
                return plan;
            }
            plan = planList.FirstOrDefault(p => p.ComissionModel == commissionModel && p.ShopID == shopid && p.MemLevelID == levelid && string.IsNullOrEmpty(p.GoodsClassID) && string.IsNullOrEmpty(p.StaffClassID) && string.IsNullOrEmpty(p.GoodsID));
            if (plan != null)
            {
                return plan;
            }


            plan = planList.FirstOrDefault(p => p.ComissionModel == commissionModel && p.GoodsID == goodsId && p.GoodsClassID == goodsclassid && string.IsNullOrEmpty(p.ShopID) && string.IsNullOrEmpty(p.MemLevelID) && string.IsNullOrEmpty(p.StaffClassID));
            if (plan != null)
            {
                return plan;
            }
            plan = planList.FirstOrDefault(p => p.ComissionModel == commissionModel && p.GoodsClassID == goodsclassid && p.StaffClassID == staffclassid && string.IsNullOrEmpty(p.ShopID) && string.IsNullOrEmpty(p.GoodsID) && string.IsNullOrEmpty(p.MemLevelID));
            if (plan != null)
            {
                return plan;
            }
            plan = planList.FirstOrDefault(p => p.ComissionModel == commissionModel && p.GoodsClassID == goodsclassid && p.MemLevelID == levelid && string.IsNullOrEmpty(p.ShopID) && string.IsNullOrEmpty(p.GoodsID) && string.IsNullOrEmpty(p.StaffClassID));
            if (plan != null)
            {
                return plan;
            }
            plan = planList.FirstOrDefault(p => p.ComissionModel == commissionModel && p.GoodsID == goodsId && p.StaffClassID == staffclassid && string.IsNullOrEmpty(p.ShopID) && string.IsNullOrEmpty(p.GoodsClassID) && string.IsNullOrEmpty(p.MemLevelID));
            if (plan != null)
            {
                return plan;
            }
            plan = planList.FirstOrDefault(p => p.ComissionModel == commissionModel && p.GoodsID == goodsId && p.MemLevelID == levelid && string.IsNullOrEmpty(p.ShopID) && string.IsNullOrEmpty(p.GoodsClassID) && string.IsNullOrEmpty(p.StaffClassID));
            if (plan != null)
            {
                return plan;
            }
            plan = planList.FirstOrDefault(p => p.ComissionModel == commissionModel && p.StaffClassID == staffclassid && p.MemLevelID == levelid && string.IsNullOrEmpty(p.ShopID) && string.IsNullOrEmpty(p.GoodsClassID) && string.IsNullOrEmpty(p.GoodsID));
            if (plan != null)
            {
                return plan;
            }

            plan = planList.FirstOrDefault(p => p.ComissionModel == commissionModel && p.ShopID == shopid && string.IsNullOrEmpty(p.GoodsClassID) && string.IsNullOrEmpty(p.MemLevelID) && string.IsNullOrEmpty(p.GoodsID) && string.IsNullOrEmpty(p.StaffClassID));
            if (plan != null)
            {
                return plan;
            }

            plan = planList.FirstOrDefault(p => p.ComissionModel == commissionModel && p.GoodsClassID == goodsclassid && string.IsNullOrEmpty(p.ShopID) && string.IsNullOrEmpty(p.StaffClassID) && string.IsNullOrEmpty(p.GoodsID) && string.IsNullOrEmpty(p.MemLevelID));
            if (plan != null)
            {
                return plan;
            }

            plan = planList.FirstOrDefault(p => p.ComissionModel == commissionModel && p.GoodsID == goodsId && string.IsNullOrEmpty(p.ShopID) && string.IsNullOrEmpty(p.StaffClassID) && string.IsNullOrEmpty(p.GoodsClassID) && string.IsNullOrEmpty(p.MemLevelID));
            if (plan != null)
            {
                return plan;
            }
            plan = planList.FirstOrDefault(p => p.ComissionModel == commissionModel && p.StaffClassID == staffclassid && string.IsNullOrEmpty(p.ShopID) && string.IsNullOrEmpty(p.GoodsID) && string.IsNullOrEmpty(p.GoodsClassID) && string.IsNullOrEmpty(p.MemLevelID));
            if (plan != null)
            {
                return plan;
            }
            plan = planList.FirstOrDefault(p => p.ComissionModel == commissionModel && p.MemLevelID == levelid && string.IsNullOrEmpty(p.ShopID) && string.IsNullOrEmpty(p.StaffClassID) && string.IsNullOrEmpty(p.GoodsClassID) && string.IsNullOrEmpty(p.GoodsID));
            if (plan != null)
            {
                return plan;
            }

            plan = planList.FirstOrDefault(p => p.ComissionModel == commissionModel && string.IsNullOrEmpty(p.GoodsID) && string.IsNullOrEmpty(p.ShopID) && string.IsNullOrEmpty(p.StaffClassID) && string.IsNullOrEmpty(p.GoodsClassID) && string.IsNullOrEmpty(p.MemLevelID));
            return plan;
        }

        /// <summary>
        /// 批量发送提成方案到门店
        /// </summary>
        /// <param name="commissionPlanIds"></param>
        /// <param name="shopIds"></param>
        /// <param name="syncType"></param>
        /// <param name="priority"></param>
        /// <returns></returns>
        public ToResultJson BatchSyncCommissionPlan(string commissionPlanIds, string shopIds, string syncType, string priority)
        {
            ToResultJson jsonResult = new ToResultJson();

            //判断任务中是否有未完成的项目同步任务
            if (_DoTaskLogRepository.Contains(it => (it.TaskState == (byte)DoTaskStateEnum.Created || it.TaskState == (byte)DoTaskStateEnum.Processing || it.TaskState == (byte)DoTaskStateEnum.PartlyCompleted) && it.CompID == _WorkContext.CompID && it.TaskType == (byte)DoTaskEnum.SyncCommissionPlanInfo))
            {
                jsonResult.status = 0;
                jsonResult.msg = "每个企业只能同时添加一个套餐提成方案下发任务";
                return jsonResult;
            }

            // Ids of "0" first require the current shop to have at least one model 7 or 9 plan.
            // Only the first page of 20 rows is read, and the count is discarded.
            if (commissionPlanIds == "0")
            {
                var count = 0;
                var planList = GetAllCommissionPlan(1, 20, out count, ComissionModel.Model7, _WorkContext.ShopID);
                if (planList == null || !planList.Any())
                {
                    jsonResult.status = 0;
                    jsonResult.msg = "总店没有套餐提成方案，不能下发同步！";
                    return jsonResult;
                }
            }

            // The four strings are passed through unparsed and serialized to JSON as the task's
            // MainCloumns, so their format is decided wherever the task is read.
            TaskSyncCommissionPlanDto taskInput = new TaskSyncCommissionPlanDto()
            {
                CommissionPlanIds = commissionPlanIds,
                ShopIds = shopIds,
                SyncType = syncType,
                Priority = priority
            };

            var logService = new DoTaskLogService(_WorkContext);
            // Stores a Created task and returns the Add result. No plan is copied to any shop
            // within this method.
            return logService.Add(new Domain.Entities.DoTaskLog()
            {
                MainCloumns = JsonConvert.SerializeObject(taskInput),
                TaskType = (byte)DoTaskEnum.SyncCommissionPlanInfo,
                TaskState = (byte)DoTaskStateEnum.Created,
                IsExportDetail = 0,
                TaskName = "总店下发同步套餐提成方案到分店",
                ReportType = 0
            });
        }
    }
}
