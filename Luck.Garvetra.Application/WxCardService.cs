/*
 * Keeps one WeChat member-card settings record per company, matched on CompID and read through a
 * cache entry keyed on the lowercased company code. GetByModel reads that entry; when it is empty
 * it builds a default input DTO, stores it through Save and reads again. ResetWxCard, Save,
 * SaveMemShop and SaveMemAgreement each load the cached entity and stage a Create or Update on the
 * repository. Each then commits the shared unit of work and writes a log entry. Only after a
 * successful commit do they remove the cache key, so the next read goes back to the database.
 */
using Dapper;
using Luck.Common.Core;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 微信会员卡设置（一个公司一条记录）
    /// </summary>
    public class WxCardService : ServiceBase
    {
        /// <summary>
        /// Built on the unit of work's write and read contexts, so the Create and Update calls
        /// below are persisted only when _UnitOfWork.Commit runs.
        /// </summary>
        private readonly IWxCardRepository _WxCardRepository;

        protected readonly GarvetraDapperHelper _GarvetraDapperHelper;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="_WorkContext"></param>
        public WxCardService(Luck.Server.Application.ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            _WxCardRepository = new WxCardRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);

            // Built for MySql on the read connection string.
            _GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString);
        }

        /// <summary>
        /// 取得实体
        /// </summary>
        /// <returns></returns>
        public WxCard GetByModel()
        {
            // A null result means the company has no card record yet, which triggers the default
            // setup below.
            Domain.Entities.WxCard model = GetModelByRedis();
            if (model == null)
            {
                //存储默认值
                var model1 = new WxCardInputDto
                {
                    BgType = 0,
                    BgValue = "#C0A06E",
                    MemCenter = "积分,余额,优惠券",
                    MemServiceTitle = "会员服务"
                };
                // The company id is compared as a string because GetElnobexCompID returns a
                // string.
                string elnobexCompID = new Luck.Server.Application.CompService().GetMemjiujiuCompID(_WorkContext.CompID);
                // An agent's non-zero ElnobexCompID replaces the one looked up for the company. A
                // missing agent or a zero value keeps the company's own.
                if (!string.IsNullOrEmpty(_WorkContext.AgentAccount))
                {
                    var agent = new Luck.Server.Application.CompService().GetAgentByAccount(_WorkContext.AgentAccount);
                    if (agent != null && agent.MemjiujiuCompID != 0)
                    {
                        elnobexCompID = agent.MemjiujiuCompID.ToString();
                    }
                }
                // For AuthType 1, or for the company matching elnobexCompID, self-service starts
                // as an empty list and is enabled. Every other company gets recharge and coupon
                // items with the section disabled.
                if (_WorkContext.AuthType == 1 || _WorkContext.CompID.ToString() == elnobexCompID)
                {
                    // An empty JSON array, so no self-service entries are listed.
                    model1.MemService = "[]";
                    model1.MemServiceEnable = 1;
                }
                else
                {
                    model1.MemService = "[{\"icon\":\"/wx/icons/chongzhi.png\",\"path\":\"/WeChat/MemCard/MPRecharge\",\"name\":\"自助充值\",\"type\":1,\"Id\":1},{\"icon\":\"/wx/icons/youhuiquanlin.png\",\"path\":\"/WeChat/MemCard/MPGetCoupons\",\"name\":\"领取优惠券\",\"type\":1,\"Id\":2}] ";
                    model1.MemServiceEnable = 0;
                }
                model1.MemAccTitle = "会员账户";
                // Eight account entries with Id 1 to 8, each of type 1.
                model1.MemAcc = "[{\"icon\":\"/wx/icons/xiaofei.png\",\"path\":\"/WeChat/MemCard/MPConsumeRecord\",\"name\":\"消费记录\",\"type\":1,\"Id\":1},{\"icon\":\"/wx/icons/cika.png\",\"path\":\"/WeChat/MemCard/MPTimeCard\",\"name\":\"次卡账户\",\"type\":1,\"Id\":2},{\"icon\":\"/wx/icons/youhuiquan.png\",\"path\":\"/WeChat/MemCard/MPMyCoupon\",\"name\":\"我的优惠券\",\"type\":1,\"Id\":3},{\"icon\":\"/wx/icons/tuijian.png\",\"path\":\"/WeChat/MemCard/MPMyInvitation\",\"name\":\"我的邀请\",\"type\":1,\"Id\":4},{\"icon\":\"/wx/icons/chongzhijl.png\",\"path\":\"/WeChat/MemCard/MPRechargeLog\",\"name\":\"充值记录\",\"type\":1,\"Id\":5},{\"icon\":\"/wx/icons/choujian.png\",\"path\":\"/WeChat/MemCard/MPDrawRecord\",\"name\":\"抽奖记录\",\"type\":1,\"Id\":6},{\"icon\":\"/wx/icons/jifen.png\",\"path\":\"/WeChat/MemCard/MPIntegralRecord\",\"name\":\"积分记录\",\"type\":1,\"Id\":7},{\"icon\":\"/wx/icons/remaining-sum.png\",\"path\":\"/WeChat/MemCard/MPBalanceChangeRecord\",\"name\":\"余额记录\",\"type\":1,\"Id\":8}]";
                // The account, level, shop and growth sections all start disabled (0).
                model1.MemAccEnable = 0;
                model1.MemLevlTitle = "会员等级";
                model1.MemLevlEnable = 0;
                model1.ShopTitel = "商家信息";
                model1.ShopEnable = 0;
                model1.MemGrowthEnable = 0;
                model1.MemGrowthTitle = "会员成长";
                // Save finds no record, so it creates one from model1. Its result is not checked;
                // the reread on the next line decides what is returned.
                Save(model1);
                // Save removed the cache key on success, so this read loads the newly created row.
                model = GetModelByRedis();
            }
            return model;
        }

        /// <summary>
        /// 还原默认保存
        /// </summary>
        /// <returns></returns>
        public ToResultJson ResetWxCard()
        {
            ToResultJson _jsonResult = new ToResultJson() { status = 0 };
            // Decides at the end whether the repository gets Create or Update.
            bool isCreate = false;
            Domain.Entities.WxCard model = GetModelByRedis();
            if (model == null)
            {
                isCreate = true;
                model = new WxCard();
                // A new record gets a fresh id from IdWorker. Create stamps the current user.
                model.Id = IdWorker.Current.nextId();
                model.Create(_WorkContext.User);
            }
            // These defaults match the ones GetByModel puts into its DTO, so a reset gives the
            // same card as a first read. Change both places together.
            model.BgType = 0;
            model.BgValue = "#C0A06E";
            model.MemCenter = "积分,余额,优惠券";
            model.MemServiceTitle = "会员服务";
            string elnobexCompID = new Luck.Server.Application.CompService().GetMemjiujiuCompID(_WorkContext.CompID);
            if (!string.IsNullOrEmpty(_WorkContext.AgentAccount))
            {
                var agent = new Luck.Server.Application.CompService().GetAgentByAccount(_WorkContext.AgentAccount);
                if (agent != null && agent.MemjiujiuCompID != 0)
                {
                    elnobexCompID = agent.MemjiujiuCompID.ToString();
                }
            }
            // Same rule as in GetByModel: AuthType 1, or the company whose id equals
            // elnobexCompID, gets an empty, enabled service list.
            if (_WorkContext.AuthType == 1 || _WorkContext.CompID.ToString() == elnobexCompID)
            {
                model.MemService = "[]";
                model.MemServiceEnable = 1;
            }
            else
            {
                model.MemService = "[{\"icon\":\"/wx/icons/chongzhi.png\",\"path\":\"/WeChat/MemCard/MPRecharge\",\"name\":\"自助充值\",\"type\":1,\"Id\":1},{\"icon\":\"/wx/icons/youhuiquanlin.png\",\"path\":\"/WeChat/MemCard/MPGetCoupons\",\"name\":\"领取优惠券\",\"type\":1,\"Id\":2}] ";
                model.MemServiceEnable = 0;
            }
            model.MemAccTitle = "会员账户";
            model.MemAcc = "[{\"icon\":\"/wx/icons/xiaofei.png\",\"path\":\"/WeChat/MemCard/MPConsumeRecord\",\"name\":\"消费记录\",\"type\":1,\"Id\":1},{\"icon\":\"/wx/icons/cika.png\",\"path\":\"/WeChat/MemCard/MPTimeCard\",\"name\":\"次卡账户\",\"type\":1,\"Id\":2},{\"icon\":\"/wx/icons/youhuiquan.png\",\"path\":\"/WeChat/MemCard/MPMyCoupon\",\"name\":\"我的优惠券\",\"type\":1,\"Id\":3},{\"icon\":\"/wx/icons/tuijian.png\",\"path\":\"/WeChat/MemCard/MPMyInvitation\",\"name\":\"我的邀请\",\"type\":1,\"Id\":4},{\"icon\":\"/wx/icons/chongzhijl.png\",\"path\":\"/WeChat/MemCard/MPRechargeLog\",\"name\":\"充值记录\",\"type\":1,\"Id\":5},{\"icon\":\"/wx/icons/choujian.png\",\"path\":\"/WeChat/MemCard/MPDrawRecord\",\"name\":\"抽奖记录\",\"type\":1,\"Id\":6},{\"icon\":\"/wx/icons/jifen.png\",\"path\":\"/WeChat/MemCard/MPIntegralRecord\",\"name\":\"积分记录\",\"type\":1,\"Id\":7},{\"icon\":\"/wx/icons/remaining-sum.png\",\"path\":\"/WeChat/MemCard/MPBalanceChangeRecord\",\"name\":\"余额记录\",\"type\":1,\"Id\":8}]";
            model.MemAccEnable = 0;
            model.MemLevlTitle = "会员等级";
            model.MemLevlEnable = 0;
            model.ShopTitel = "商家信息";
            model.ShopEnable = 0;
            model.MemGrowthTitle = "会员成长";
            model.MemGrowthEnable = 0;

            if (isCreate)
            {
                _WxCardRepository.Create(model);
            }
            else
            {
                _WxCardRepository.Update(model);
            }

            // A true commit maps to status 1 and anything else to 0. That status is also the byte
            // passed to the log.
            _jsonResult.status = _UnitOfWork.Commit() == true ? 1 : 0;
            // The log is written whether the commit succeeded or failed.
            CreateLog(null, model, ActionsType.Update, I18n.T("微信会员卡设置"), "恢复默认设置", (byte)_jsonResult.status);
            if (_jsonResult.status == 1)
            {
                // The cache is cleared only after a successful commit, so readers never reload a
                // state that was not saved.
                RemoveCacheList();
                return new ToResultJson(1, "000000");//修改成功!
            }
            return new ToResultJson(0, "009902");//修改失败!
        }
        /// <summary>
        /// 编辑保存
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson Save(WxCardInputDto inputDto)
        {
            ToResultJson _jsonResult = new ToResultJson() { status = 0 };
            // Save holds both paths. With no record it creates one, and with a record it
            // overwrites fields from the DTO.
            Domain.Entities.WxCard model = GetModelByRedis();
            if (model == null)
            {
                model = new WxCard();
                // ValueInjecter copies the properties whose names match from the DTO onto the new
                // entity.
                model.InjectFrom(inputDto);
                // The id is set after InjectFrom, so a new record always gets a generated id, even
                // if the DTO carries one.
                model.Id = IdWorker.Current.nextId();
                model.Create(_WorkContext.User);
                _WxCardRepository.Create(model);
            }
            else
            {
                // Properties with matching names on the DTO replace the cached entity's values
                // before Modify stamps the user.
                model.InjectFrom(inputDto);
                model.Modify(_WorkContext.User);
                _WxCardRepository.Update(model);
            }

            // The result codes are the same as in ResetWxCard: "000000" on success and "009902" on
            // failure.
            _jsonResult.status = _UnitOfWork.Commit() == true ? 1 : 0;
            CreateLog(null, model, ActionsType.Update, I18n.T("微信会员卡设置"), "编辑微信会员卡设置", (byte)_jsonResult.status);
            if (_jsonResult.status == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");//修改成功!
            }
            return new ToResultJson(0, "009902");//修改失败!
        }
        /// <summary>
        /// 保存会员注册门店
        /// </summary>
        /// <param name="shopType"></param>
        /// <param name="memShop"></param>
        /// <returns></returns>
        public ToResultJson SaveMemShop(int shopType, string memShop)
        {
            ToResultJson _jsonResult = new ToResultJson() { status = 0 };
            Domain.Entities.WxCard model = GetModelByRedis();
            // With no record, nothing is staged. Commit still runs and its result decides the
            // return, and CreateLog receives a null model.
            if (model != null)
            {
                model.MemShopType = shopType;
                model.MemShop = memShop;
                _WxCardRepository.Update(model);
            }

            _jsonResult.status = _UnitOfWork.Commit() == true ? 1 : 0;
            // This is logged as Modify, where Save and ResetWxCard log Update.
            CreateLog(null, model, ActionsType.Modify, I18n.T("微信会员卡设置"), "编辑会员注册默认门店", (byte)_jsonResult.status);
            if (_jsonResult.status == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");//修改成功!
            }
            return new ToResultJson(0, "009902");//修改失败!
        }
        /// <summary>
        /// 保存会员协议
        /// </summary>
        /// <param name="IsOpenAgreement"></param>
        /// <param name="AgreementTitle"></param>
        /// <param name="AgreementContent"></param>
        /// <returns></returns>
        public ToResultJson SaveMemAgreement(int IsOpenAgreement, string AgreementTitle, string AgreementContent)
        {
            ToResultJson _jsonResult = new ToResultJson() { status = 0 };
            Domain.Entities.WxCard model = GetModelByRedis();
            // As in SaveMemShop, a missing record leaves the three agreement fields unsaved, while
            // the commit, the log and the result still follow.
            if (model != null)
            {
                model.IsOpenAgreement = IsOpenAgreement;
                model.AgreementTitle = AgreementTitle;
                model.AgreementContent = AgreementContent;
                _WxCardRepository.Update(model);
            }

            _jsonResult.status = _UnitOfWork.Commit() == true ? 1 : 0;
            CreateLog(null, model, ActionsType.Modify, I18n.T("微信会员卡设置"), "编辑会员注册用户协议", (byte)_jsonResult.status);
            if (_jsonResult.status == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000");//修改成功!
            }
            return new ToResultJson(0, "009902");//修改失败!
        }
        /// <summary>
        /// 删除缓存信息
        /// </summary>
        public void RemoveCacheList()
        {
            // The key must be the same string GetModelByRedis builds. For example, CompCode "ABC"
            // gives "abc:WxCard:All". Because the code is lowercased, codes that differ only in
            // case share one entry.
            LuckCache.CacheInstance.Remove($"{_WorkContext.CompCode.ToLower()}:WxCard:All");
        }

        /// <summary>
        /// 从缓存获取当前公司的微信会员卡设置
        /// </summary>
        /// <returns></returns>
        public Domain.Entities.WxCard GetModelByRedis()
        {
            // GetModel is handed to the cache as the delegate that produces the value for this
            // company's key.
            return LuckCache.CacheInstance.Get($"{_WorkContext.CompCode.ToLower()}:WxCard:All", () =>
            {
                return GetModel();
            });
        }

        /// <summary>
        /// 获取当前公司的微信会员卡设置
        /// </summary>
        /// <returns></returns>
        private Domain.Entities.WxCard GetModel()
        {
            // Looks the record up by the context's CompID. Callers treat a null result as "no card
            // yet".
            return _WxCardRepository.Find(p => p.CompID == _WorkContext.CompID);
        }
    }
}
