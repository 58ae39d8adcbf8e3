/*
 * Manages the mini-program's group-buying activities, the groups opened under them, the
 * participants in each group and their orders. Paged lists are raw MySQL run through
 * MySqlDapperRepository on the read connection, with SQL_CALC_FOUND_ROWS and FOUND_ROWS supplying
 * the total. State changes go through repositories that share one unit of work: each method stages
 * Update, Create or Delete calls, persists them with a single _UnitOfWork.Commit(), then writes a
 * CreateLog entry carrying the result status. An activity's State moves from 0 to 1 through
 * OpenGroupbuyingSetting and from 1 to 2 through CloseGroupbuyingSetting, and it can be
 * soft-deleted only while at 0. Each lookup and list query filters on _WorkContext.CompID.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.WeChat;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 小程序拼团管理
    /// </summary>
    public class MPGroupbuyingService : ServiceBase
    {
        #region ......
        /// <summary> _MpGroupBuyingSettingRepository </summary>
        private readonly IMpGroupBuyingSettingRepository _MpGroupBuyingSettingRepository;
        /// <summary> _GoodsInfoRepository </summary>
        private readonly IGoodsInfoRepository _GoodsInfoRepository;
        /// <summary> _MpGroupBuyingGroupLogRepository </summary>
        private readonly IMpGroupBuyingGroupLogRepository _MpGroupBuyingGroupLogRepository;
        /// <summary> _MpGroupBuyingLogRepository </summary>
        private readonly IMpGroupBuyingLogRepository _MpGroupBuyingLogRepository;
        /// <summary> _MpHomeSettingGroupRepository </summary>
        private readonly IMpHomeSettingGroupRepository _MpHomeSettingGroupRepository;
        /// <summary> _OrderLogRepository </summary>
        private readonly IOrderLogRepository _OrderLogRepository;


        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="_WorkContext"></param>
        public MPGroupbuyingService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            // All six repositories are built over the same _UnitOfWork Context and ReadContext.
            // Changes staged through any of them are therefore persisted together by one
            // _UnitOfWork.Commit() call.
            _MpGroupBuyingSettingRepository = new MpGroupBuyingSettingRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsInfoRepository = new GoodsInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MpGroupBuyingGroupLogRepository = new MpGroupBuyingGroupLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MpGroupBuyingLogRepository = new MpGroupBuyingLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MpHomeSettingGroupRepository = new MpHomeSettingGroupRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OrderLogRepository = new OrderLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }
        #endregion

        #region 活动管理
        /// <summary>
        /// 获取拼团活动分页列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="filterDto"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<MPGroupbuyingSettingDto> GetGroupbuyingSettingPage(int page, int rows, MPGroupbuyingSettingFilterDto filterDto, out int total)
        {
            // The inner query leaves out soft-deleted activities. The LEFT JOIN keeps an activity
            // even when its goods row is absent, and GoodsName is then null.
            var sbsql = new StringBuilder();
            sbsql.Append(@" select gs.Id,gs.ActivityName,gs.GoodsID,gs.Price,gs.GroupNumber,gs.GroupStartTime,gs.GroupEndTime,gs.State,gs.CreateTime,go.GoodsName ");
            sbsql.Append(@" from mp_groupbuying_setting gs LEFT JOIN tbl_goods go on gs.GoodsID=go.Id and gs.CompID=go.CompID ");
            // CompID is formatted straight into the SQL text, while the activity name is bound
            // later as the @ActivityName parameter.
            sbsql.AppendFormat(@" where gs.CompID={0} and gs.IsDelete=0 ", _WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(filterDto.ActivityName))
            {
                sbsql.Append(@" and gs.ActivityName like @ActivityName ");
            }
            // 99 is the "any state" value: the State filter is added only for other values, which
            // must match exactly.
            if (filterDto.State != 99)
            {
                sbsql.AppendFormat(@" and gs.State={0} ", filterDto.State);
            }
            sbsql.Append(@" ORDER BY gs.CreateTime desc ");
            // The offset is (page - 1) * rows. For example, page 3 with rows 20 gives LIMIT 40,20.
            // Page 0 and page 1 both start at offset 0.
            string sqlpage = $" LIMIT {(page == 0 ? 0 : (page - 1) * rows)},{rows}  ";
            // The ordered query is wrapped as a derived table so that SQL_CALC_FOUND_ROWS applies
            // to the outer select. The second statement, FOUND_ROWS(), then returns the row count
            // before LIMIT, and GetPaged reads it into total.
            string sql = $"SELECT SQL_CALC_FOUND_ROWS *  FROM  ({sbsql.ToString()}) tbl {sqlpage} ; SELECT FOUND_ROWS() as total;";
            total = 0;
            // The ActivityName parameter is passed even when the LIKE clause was not appended. A
            // null or blank name becomes "%%", which is then unused.
            var data = new MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<MPGroupbuyingSettingDto>(sql, out total, new { ActivityName = "%" + filterDto.ActivityName + "%" });
            // An empty result is returned as a new empty list rather than null, so callers can
            // always enumerate it.
            if (data == null || !data.Any())
            {
                return new List<MPGroupbuyingSettingDto>();
            }
            return data;
        }
        /// <summary>
        /// 启用拼团活动
        /// </summary>
        /// <param name="ActivityID"></param>
        /// <returns></returns>
        public ToResultJson OpenGroupbuyingSetting(string ActivityID)
        {
            // The result starts as success with code 000000. Only the failure branch below changes
            // the code.
            ToResultJson rejson = new ToResultJson(1, "000000");
            // The lookup is limited to the current company, so an Id that belongs to another
            // company is reported as not found.
            var model = _MpGroupBuyingSettingRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == ActivityID, true);
            if (model == null || string.IsNullOrWhiteSpace(model.Id))
            {
                return new ToResultJson(0, "009905", "拼团活动信息不存在".T());
            }
            // Only an activity in State 0 can be opened. Calling this again on an activity already
            // at 1 returns an error instead of doing nothing.
            if (model.State != 0)
            {
                return new ToResultJson(0, "009905", "该拼团活动状态异常,请刷新后重试".T());
            }
            model.State = 1;
            _MpGroupBuyingSettingRepository.Update(model);
            // The Commit result is mapped to status 1 or 0. That status chooses the message and is
            // also stored in the log.
            rejson.status = _UnitOfWork.Commit() ? 1 : 0;
            if (rejson.status != 1)
            {
                rejson.code = "009902";
                rejson.msg = "开启拼团活动失败".T();
            }
            else
            {
                rejson.msg = "开启拼团活动成功".T();
            }
            // The log entry is written for both outcomes and records the updated model with the
            // status byte.
            this.CreateLog(null, model, ActionsType.Edit, "开启拼团活动".T(), rejson.msg, (byte)rejson.status);
            return rejson;
        }
        /// <summary>
        /// 删除拼团活动
        /// </summary>
        /// <param name="ActivityID"></param>
        /// <returns></returns>
        public ToResultJson DelGroupbuyingSetting(string ActivityID)
        {
            ToResultJson rejson = new ToResultJson(1, "000000");
            var info = _MpGroupBuyingSettingRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == ActivityID, true);
            if (info == null || string.IsNullOrWhiteSpace(info.Id))
            {
                return new ToResultJson(0, "009905", "拼团活动信息不存在".T());
            }
            // Deletion is allowed only in State 0. Once an activity has been opened or closed, it
            // can no longer be deleted here.
            if (info.State != 0)
            {
                return new ToResultJson(0, "009905", "该拼团活动状态不可删除,请刷新后重试".T());
            }
            // This is a soft delete: the row stays, and list queries drop it through IsDelete = 0.
            info.IsDelete = 1;
            _MpGroupBuyingSettingRepository.Update(info);
            if (info.IsDelete == 1)
            {
                // Every home-page group entry that points at this activity is removed in the same
                // commit as the soft delete.
                _MpHomeSettingGroupRepository.Delete(m => m.CompID == _WorkContext.CompID && m.GroupActivityID == info.Id);
            }
            rejson.status = _UnitOfWork.Commit() ? 1 : 0;
            if (rejson.status != 1)
            {
                rejson.code = "009902";
                rejson.msg = "删除拼团活动失败".T();
            }
            else
            {
                rejson.msg = "删除拼团活动成功".T();
            }
            // The delete is logged as an Edit because the row is only updated, not removed.
            this.CreateLog(null, info, ActionsType.Edit, "删除拼团活动".T(), rejson.msg, (byte)rejson.status);
            return rejson;
        }
        /// <summary>
        /// 关闭拼团活动
        /// </summary>
        /// <param name="ActivityID"></param>
        /// <returns></returns>
        public ToResultJson CloseGroupbuyingSetting(string ActivityID)
        {
            ToResultJson rejson = new ToResultJson(1, "000000");
            var info = _MpGroupBuyingSettingRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == ActivityID, true);
            if (info == null || string.IsNullOrWhiteSpace(info.Id))
            {
                return new ToResultJson(0, "009905", "拼团活动信息不存在".T());
            }
            // Only an activity in State 1 can be closed. Activities at 0 or 2 are rejected.
            if (info.State != 1)
            {
                return new ToResultJson(0, "009905", "该拼团活动状态异常,请刷新后重试".T());
            }
            info.State = 2;
            _MpGroupBuyingSettingRepository.Update(info);
            // This looks up a single home-page group entry for the activity and deletes it if one
            // is found. DelGroupbuyingSetting instead deletes all matching entries by predicate.
            var homeSettingGroup = _MpHomeSettingGroupRepository.Single(p => p.CompID == _WorkContext.CompID && p.GroupActivityID == info.Id, true);
            if (homeSettingGroup != null && !string.IsNullOrWhiteSpace(homeSettingGroup.Id))
            {
                _MpHomeSettingGroupRepository.Delete(homeSettingGroup);
            }

            //拼团组未完成的全部取消
            var list = _MpGroupBuyingGroupLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.GroupSettingID == info.Id && p.GroupState == 0);
            List<string> unPayLogs = new List<string>();
            // Each group still at GroupState 0 is set to 2. Groups already at 1 or 2 are left
            // untouched because the query above selects only state 0.
            foreach (var itemGroup in list)
            {
                itemGroup.GroupState = 2;//拼团失败
                _MpGroupBuyingGroupLogRepository.Update(itemGroup);

                // Within each failed group, only participant logs in State 0 contribute their
                // BillCode. Those codes drive the order cancellation below.
                var _Grouys = _MpGroupBuyingLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.GroupID == itemGroup.Id && p.State == 0);//未支付
                foreach (var _item in _Grouys)
                {
                    unPayLogs.Add(_item.BillCode);

                }
            }
            // The order lookup is skipped when no codes were collected. Otherwise the Contains
            // call selects the orders whose BillCode is in the list.
            if (unPayLogs.Count > 0)
            {
                // Matching order logs get Status 5. Orders of participants whose log state was not
                // 0 keep their status.
                var orderLogs = _OrderLogRepository.Get(p => p.CompID == _WorkContext.CompID && unPayLogs.Contains(p.BillCode));
                foreach (var _item in orderLogs)
                {
                    //订单取消
                    _item.Status = 5;
                    _OrderLogRepository.Update(_item);
                }
            }

            // The activity state change, the home-entry removal, the group failures and the order
            // status changes are all persisted by this one Commit.
            rejson.status = _UnitOfWork.Commit() ? 1 : 0;
            if (rejson.status != 1)
            {
                rejson.code = "009902";
                rejson.msg = "强制关闭拼团活动失败".T();
            }
            else
            {
                rejson.msg = "强制关闭拼团活动成功".T();
            }
            this.CreateLog(null, info, ActionsType.Edit, "强制关闭拼团活动".T(), rejson.msg, (byte)rejson.status);
            return rejson;
        }
        /// <summary>
        /// 获取拼团商品分页列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="key"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<MPGroupbuyingGoodsDto> GetGroupbuyingGoodsPage(int page, int rows, string key, out int total)
        {
            // The query is the UNION of two branches. Multi-spec goods (SpecsType 1) give one row
            // per spec, with that spec's price and stock. Single-spec goods (SpecsType 0) give one
            // row per good, with the good's own price and SpecsName.
            var sbsql = new StringBuilder();
            sbsql.Append(@" SELECT g.Id GoodsID,g.GoodsCode,g.GoodsName,p.Id SpecsID,p.SpecsNo,p.SpecsDetail,IFNULL(s.StockNum,0) StockNum,NULL SpecsName,p.Price,g.SpecsType,g.Images,g.CreateTime,g.Remark ");
            sbsql.Append(@" FROM tbl_goods_specs p LEFT JOIN tbl_goods_stock s ON s.SpecsId=p.Id and s.CompID=p.CompID ");
            sbsql.Append(@" LEFT JOIN tbl_goods g ON p.GoodsID=g.Id and p.CompID=g.CompID ");
            sbsql.Append(@" LEFT JOIN mp_mall_shelves_goods m ON g.Id=m.GoodsID and g.CompID=m.CompID ");
            // Both branches require the goods to be on shelf (ShelvesStatus 1), not deleted and
            // not a gift. Because s.ShopID is tested in the WHERE clause, only goods that have a
            // stock row for the current MShopID are returned.
            sbsql.AppendFormat(@" where m.ShelvesStatus=1 and g.SpecsType=1 and g.IsDelete=0 and g.IsGift=0 and p.CompID={0} and s.ShopID=@MShopID ", _WorkContext.CompID);

            if (!string.IsNullOrWhiteSpace(key))
            {
                // The key is matched exactly against goods code, spec number or NameCode, and as a
                // substring of the goods name through @LikeKey.
                sbsql.Append(@" and (g.GoodsCode=@Key or g.GoodsName like @LikeKey or p.SpecsNo=@Key or g.NameCode=@Key) ");
            }

            // UNION, not UNION ALL, so identical rows coming from the two branches are merged.
            sbsql.Append(@" UNION ");
            sbsql.Append(@" SELECT g.Id GoodsID,g.GoodsCode,g.GoodsName,NULL SpecsID,NULL SpecsNo,NULL SpecsDetail,IFNULL(s.StockNum,0) StockNum,g.SpecsName,g.Price,g.SpecsType,g.Images,g.CreateTime,g.Remark ");
            sbsql.Append(@" FROM tbl_goods g LEFT JOIN tbl_goods_stock s ON s.GoodsID= g.Id and s.CompID=g.CompID ");
            sbsql.Append(@" LEFT JOIN mp_mall_shelves_goods m ON m.GoodsID=g.Id and g.CompID=m.CompID ");
            sbsql.AppendFormat(@" WHERE m.ShelvesStatus=1 and g.SpecsType=0 and g.IsDelete=0 and g.IsGift=0 and g.CompID={0} and s.ShopID=@MShopID ", _WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(key))
            {
                // The single-spec branch has no spec number to match, so the key is tested only
                // against code, name and NameCode.
                sbsql.Append(@" and (g.GoodsCode=@Key or g.GoodsName like @LikeKey or g.NameCode=@Key) ");
            }

            string sqlpage = $" LIMIT {(page == 0 ? 0 : (page - 1) * rows)},{rows}  ";
            // Sorting by CreateTime is applied to the combined derived table, so both kinds of
            // goods are interleaved by creation time.
            string sql = $"SELECT SQL_CALC_FOUND_ROWS *  FROM  ({sbsql.ToString()}) tbl order by CreateTime desc {sqlpage} ; SELECT FOUND_ROWS() as total;";
            total = 0;

            // MShopID is bound as a parameter for both branches. Key and LikeKey are passed even
            // when no key filter was added.
            var data = new MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<MPGroupbuyingGoodsDto>(sql, out total, new { MShopID = _WorkContext.MShopID, Key = key, LikeKey = "%" + key + "%" });
            if (data == null || !data.Any())
            {
                return new List<MPGroupbuyingGoodsDto>();
            }
            // Multi-spec rows come back with SpecsName NULL from the SQL. It is filled here by
            // turning SpecsDetail into text through GoodsSpecsService, one service instance per
            // row.
            foreach (var item in data)
            {
                if (item.SpecsType == 1)
                {
                    item.SpecsName = new GoodsSpecsService(_WorkContext).GetSpecsDetailStr(item.SpecsDetail);
                }
            }
            return data;
        }
        /// <summary>
        /// 获取拼团活动信息
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public MPGroupbuyingSettingInputDto GetGroupbuyingGoodsInfo(string Id)
        {
            // A missing activity yields an empty DTO rather than null. Callers can detect this
            // through its empty Id.
            var model = _MpGroupBuyingSettingRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == Id, true);
            if (model == null || string.IsNullOrWhiteSpace(model.Id))
            {
                return new MPGroupbuyingSettingInputDto();
            }
            // The goods lookup uses the activity's GoodsID within the same company. Its name,
            // image and remark are copied only when it is found.
            var goodsInfo = _GoodsInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == model.GoodsID, true);
            var outData = new MPGroupbuyingSettingInputDto()
            {
                Id = model.Id,
                ActivityName = model.ActivityName,
                GoodsID = model.GoodsID,
                SpecsID = model.SpecsID,
                GoodsPrice = model.GoodsPrice,
                Price = model.Price,
                BuyNumber = model.BuyNumber,
                GroupNumber = model.GroupNumber,
                TotalGroupNumber = model.TotalGroupNumber,
                GroupEffectiveTime = model.GroupEffectiveTime,
                GroupStartTime = model.GroupStartTime,
                GroupEndTime = model.GroupEndTime,
                LatestDeliveryTime = model.LatestDeliveryTime,
                WriteOffStartTime = model.WriteOffStartTime,
                WriteOffEndTime = model.WriteOffEndTime,
                IsAssemble = model.IsAssemble,
                IsSimulation = model.IsSimulation,
                ExpressDelivery = model.ExpressDelivery,
                CityDelivery = model.CityDelivery,
                SelfTaking = model.SelfTaking,
                State = model.State
            };
            if (goodsInfo != null && !string.IsNullOrWhiteSpace(goodsInfo.Id))
            {
                outData.GoodsName = goodsInfo.GoodsName;
                outData.GoodsImage = goodsInfo.Images;
                outData.GoodsRemark = goodsInfo.Remark;
            }
            return outData;
        }
        #endregion
        #region 新建编辑活动
        /// <summary>
        /// 新建拼团活动
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson AddGroupbuyingSetting(MPGroupbuyingSettingInputDto inputDto)
        {
            var rejson = new ToResultJson();
            // A new activity always starts at State 0 and IsDelete 0. It must be opened with
            // OpenGroupbuyingSetting before BindSelGroupbuyingActivityList, which lists only
            // States 1 and 2, will show it.
            var model = new MpGroupBuyingSetting()
            {
                ActivityName = inputDto.ActivityName,
                ActivityImage = inputDto.ActivityImage,
                GoodsID = inputDto.GoodsID,
                SpecsID = inputDto.SpecsID,
                GoodsPrice = inputDto.GoodsPrice,
                Price = inputDto.Price,
                BuyNumber = inputDto.BuyNumber,
                GroupNumber = inputDto.GroupNumber,
                TotalGroupNumber = inputDto.TotalGroupNumber,
                GroupEffectiveTime = inputDto.GroupEffectiveTime,
                GroupStartTime = inputDto.GroupStartTime,
                GroupEndTime = inputDto.GroupEndTime,
                LatestDeliveryTime = inputDto.LatestDeliveryTime,
                WriteOffStartTime = inputDto.WriteOffStartTime,
                WriteOffEndTime = inputDto.WriteOffEndTime,
                IsAssemble = inputDto.IsAssemble,
                IsSimulation = inputDto.IsSimulation,
                State = 0,
                ExpressDelivery = inputDto.ExpressDelivery,
                CityDelivery = inputDto.CityDelivery,
                SelfTaking = inputDto.SelfTaking,
                IsDelete = 0
            };
            // Create(_WorkContext.User) runs first, and CreateTime is then set explicitly to the
            // current time in the long form used by the list queries' time comparisons.
            model.Create(_WorkContext.User);
            model.CreateTime = DateTime.Now.ToLongValue();
            // The Id comes from IdWorker.Current.nextId() instead of the database, so it is known
            // before Commit.
            model.Id = IdWorker.Current.nextId();
            model.Remark = inputDto.Remark;
            _MpGroupBuyingSettingRepository.Create(model);
            rejson.status = _UnitOfWork.Commit() ? 1 : 0;
            if (rejson.status == 1)
            {
                rejson.code = "000000";
                rejson.msg = "添加成功".T();
            }
            else
            {
                rejson.code = "009902";
                rejson.msg = "添加失败".T();
            }
            // The new model is wrapped in an anonymous object for the log, and the log message is
            // left empty.
            this.CreateLog(null, new { model }, ActionsType.Add, "添加拼团活动设置".T(), "", (byte)rejson.status);
            return rejson;

        }
        /// <summary>
        /// 编辑拼团活动
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson EditGroupbuyingSetting(MPGroupbuyingSettingInputDto inputDto)
        {
            var rejson = new ToResultJson();
            // No State check is made here, so an activity can be edited whether it is unopened,
            // open or closed. State and IsDelete are not changed by an edit.
            var oldModel = _MpGroupBuyingSettingRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == inputDto.Id, true);
            if (oldModel == null || string.IsNullOrWhiteSpace(oldModel.Id))
            {
                return new ToResultJson(0, "009905", "拼团活动信息不存在");
            }
            var oldinfo = oldModel;
            oldModel.ActivityName = inputDto.ActivityName;
            oldModel.ActivityImage = inputDto.ActivityImage;
            oldModel.GoodsID = inputDto.GoodsID;
            oldModel.SpecsID = inputDto.SpecsID;
            oldModel.GoodsPrice = inputDto.GoodsPrice;
            oldModel.Price = inputDto.Price;
            oldModel.BuyNumber = inputDto.BuyNumber;
            oldModel.GroupNumber = inputDto.GroupNumber;
            oldModel.TotalGroupNumber = inputDto.TotalGroupNumber;
            oldModel.GroupEffectiveTime = inputDto.GroupEffectiveTime;
            oldModel.GroupStartTime = inputDto.GroupStartTime;
            oldModel.GroupEndTime = inputDto.GroupEndTime;
            oldModel.LatestDeliveryTime = inputDto.LatestDeliveryTime;
            oldModel.WriteOffStartTime = inputDto.WriteOffStartTime;
            oldModel.WriteOffEndTime = inputDto.WriteOffEndTime;
            oldModel.IsAssemble = inputDto.IsAssemble;
            oldModel.IsSimulation = inputDto.IsSimulation;
            oldModel.ExpressDelivery = inputDto.ExpressDelivery;
            oldModel.CityDelivery = inputDto.CityDelivery;
            oldModel.SelfTaking = inputDto.SelfTaking;
            oldModel.Remark = inputDto.Remark;
            // Every editable field is overwritten from the input, including with null or default
            // values when the input leaves them unset.
            _MpGroupBuyingSettingRepository.Update(oldModel);
            rejson.status = _UnitOfWork.Commit() ? 1 : 0;
            if (rejson.status == 1)
            {
                rejson.code = "000000";
                rejson.msg = "修改成功".T();

            }
            else
            {
                rejson.code = "009902";
                rejson.msg = "修改失败".T();
            }
            this.CreateLog(new { oldinfo }, new { oldModel }, ActionsType.Edit, "修改拼团活动设置".T(), "", (byte)rejson.status);
            return rejson;
        }
        #endregion
        #region 拼团列表

        /// <summary>
        /// 获取拼团活动下拉选框
        /// </summary>
        /// <returns></returns>
        public List<MPGroupbuyingSettingSelDto> BindSelGroupbuyingActivityList()
        {
            // Only non-deleted activities in State 1 or 2 are offered, newest first, projected to
            // Id and ActivityName.
            var list = _MpGroupBuyingSettingRepository.GetAll(true).Where(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && (p.State == 1 || p.State == 2));
            if (list == null || !list.Any())
            {
                return new List<MPGroupbuyingSettingSelDto>();
            }
            return list.OrderByDescending(p => p.CreateTime).Select(p => new MPGroupbuyingSettingSelDto() { Id = p.Id, ActivityName = p.ActivityName }).ToList();
        }

        /// <summary>
        /// 获取拼团分页列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="filterDto"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<MPGroupbuyingGroupLogDto> GetGroupbuyingGroupLogPage(int page, int rows, MPGroupbuyingGroupLogFilterDto filterDto, out int total)
        {
            var sbsql = new StringBuilder();
            sbsql.Append(@" select gg.Id,gg.ActivityName,gg.MemberNumber,gg.GroupNumber,gg.GroupState,gg.CreateTime,gg.GroupTime,go.GoodsName ");
            sbsql.Append(@" from mp_groupbuying_grouplog gg LEFT JOIN tbl_goods go ON gg.CompID=go.CompID and gg.GoodsID=go.Id ");
            // Groups are filtered by company only. Soft-deleted activities do not hide their
            // groups here.
            sbsql.AppendFormat(@" where gg.CompID={0} ", _WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(filterDto.ActivityID))
            {
                // The activity Id is bound as @ActivityID, and that parameter is always passed to
                // GetPaged.
                sbsql.Append(@" and gg.GroupSettingID=@ActivityID ");
            }
            if (!string.IsNullOrWhiteSpace(filterDto.StartTime))
            {
                // A date-only filter gets 00:00:00 appended to the start and 23:59:59 to the end,
                // so both boundary days are fully included. Convert.ToDateTime throws a
                // FormatException on text it cannot parse.
                var startTime = filterDto.StartTime + " 00:00:00";
                // The date is converted with ToLongValue, the same long form as the stored
                // CreateTime, and formatted directly into the SQL.
                sbsql.AppendFormat(@" and gg.CreateTime>={0} ", Convert.ToDateTime(startTime).ToLongValue());
            }
            if (!string.IsNullOrWhiteSpace(filterDto.EndTime))
            {
                var endTime = filterDto.EndTime + " 23:59:59";
                sbsql.AppendFormat(@" and gg.CreateTime<={0} ", Convert.ToDateTime(endTime).ToLongValue());
            }
            sbsql.Append(@" order by gg.CreateTime desc ");
            string sqlpage = $" LIMIT {(page == 0 ? 0 : (page - 1) * rows)},{rows}  ";
            string sql = $"SELECT SQL_CALC_FOUND_ROWS *  FROM  ({sbsql.ToString()}) tbl {sqlpage} ; SELECT FOUND_ROWS() as total;";
            total = 0;
            var data = new MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<MPGroupbuyingGroupLogDto>(sql, out total, new { ActivityID = filterDto.ActivityID });
            if (data == null || !data.Any())
            {
                return new List<MPGroupbuyingGroupLogDto>();
            }
            return data;
        }
        /// <summary>
        /// 立即开团
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public ToResultJson ImmediatelyOpeningRegiment(string Id)
        {
            var rejson = new ToResultJson();
            var info = _MpGroupBuyingGroupLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == Id, true);
            if (info == null || string.IsNullOrWhiteSpace(info.Id))
            {
                return new ToResultJson(0, "009905", "拼团信息不存在".T());
            }
            // Only a group at GroupState 0 can be forced to 1. The participant logs and their
            // orders are not changed by this step.
            if (info.GroupState != 0)
            {
                return new ToResultJson(0, "009905", "拼团状态异常，不可开团，请刷新后重试".T());
            }
            info.GroupState = 1;
            // GroupTime records when the group was marked formed. It is shown in the group list.
            info.GroupTime = DateTime.Now.ToLongValue();
            _MpGroupBuyingGroupLogRepository.Update(info);
            rejson.status = _UnitOfWork.Commit() ? 1 : 0;
            if (rejson.status != 1)
            {
                rejson.code = "009902";
                rejson.msg = "立即开团失败".T();
            }
            else
            {
                rejson.msg = "立即开团成功".T();
            }
            this.CreateLog(null, info, ActionsType.Edit, "立即开团".T(), rejson.msg, (byte)rejson.status);
            return rejson;
        }


        /// <summary>
        /// 获取拼团记录列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="groupId"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<MPGroupbuyingLogDto> GetGroupbuyingLogPage(int page, int rows, string groupId, out int total)
        {
            var sbsql = new StringBuilder();
            // Each participant log is joined to its order by company, BillCode and OpenID, to the
            // member card through the order's MemID, and to its group for GroupState.
            sbsql.Append(@" select mc.CardID,mc.CardName,ol.DiscountMoney,ol.Status,gl.CreateTime,lgg.GroupState from mp_groupbuying_log gl  ");
            sbsql.Append(@" LEFT JOIN tbl_order_log ol on gl.CompID=ol.CompID and gl.BillCode=ol.BillCode and gl.OpenID=ol.OpenID  ");
            sbsql.Append(@" LEFT JOIN tbl_member_card mc on ol.CompID=mc.CompID and ol.MemID=mc.Id ");
            sbsql.Append(@" LEFT JOIN mp_groupbuying_grouplog lgg ON gl.GroupID = lgg.Id AND gl.CompID = lgg.CompID ");
            // AND binds tighter than OR, so a row is kept when the group state is 0, or 2, or 1
            // with an order status other than 5. For example, a cancelled order (Status 5) in a
            // formed group is hidden, but the same order in a failed group is shown. A missing
            // order makes ol.Status NULL, so formed groups also drop such rows.
            sbsql.AppendFormat(@" where gl.CompID={0} and gl.GroupID=@GroupID and (lgg.GroupState=0 or lgg.GroupState=2 or lgg.GroupState=1 and ol.Status!=5)", _WorkContext.CompID);
            // Participants are listed in ascending join time, earliest first.
            sbsql.Append(@" order by gl.CreateTime ");
            string sqlpage = $" LIMIT {(page == 0 ? 0 : (page - 1) * rows)},{rows}  ";
            string sql = $"SELECT SQL_CALC_FOUND_ROWS *  FROM  ({sbsql.ToString()}) tbl {sqlpage} ; SELECT FOUND_ROWS() as total;";
            total = 0;
            var data = new MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<MPGroupbuyingLogDto>(sql, out total, new { GroupID = groupId });
            if (data == null || !data.Any())
            {
                return new List<MPGroupbuyingLogDto>();
            }
            return data;
        }

        /// <summary>
        /// 输出是该拼团下的所有单号
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public List<string> GetGroupBillCode(string groupId)
        {
            // Every participant log of the group is included whatever its State. Duplicate
            // BillCodes are kept as they are.
            var list = _MpGroupBuyingLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.GroupID == groupId);
            if (list == null || !list.Any())
            {
                return new List<string>();
            }
            return list.Select(p => p.BillCode).ToList();
        }

        /// <summary>
        /// 拼团订单
        /// </summary>
        /// <param name="page">页码</param>
        /// <param name="rows">行数</param>
        /// <param name="total">总数</param>
        /// <param name="inputDto">入参</param>
        /// <returns></returns>
        public List<WxMallOrderOutputDto> GetGroupOrderListPage(int page, int rows, out int total, MPGroupOrderDto inputDto)
        {
            total = 0;

            // The BillCodes of all participant logs of the requested group are collected for the
            // IN filter below.
            var groupLogList = _MpGroupBuyingLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.GroupID == inputDto.GroupID);

            var codes = new List<string>();
            foreach (var item in groupLogList)
            {
                codes.Add(item.BillCode);
            }

            // Only orders of type 17 for the current ShopID and CompID are considered. These
            // values are concatenated into the SQL text.
            var _where = " l.OrderType IN(17) and l.ShopId=" + _WorkContext.ShopID + "   and l.CompID=" + _WorkContext.CompID;
            // With an empty GroupID the BillCode filter is not added, so every type-17 order of
            // the shop is listed. With a GroupID, Dapper expands @BillCodes into an IN list of the
            // collected codes.
            if (!string.IsNullOrEmpty(inputDto.GroupID))
            {
                // 表别名都加上表别名
                _where += " and l.BillCode in @BillCodes";
            }

            // {0} receives the WHERE conditions and {1} the ORDER BY and LIMIT. GroupState is
            // reached through the order's participant log, and SQL_CALC_FOUND_ROWS sits on this
            // select directly, without a derived table.
            var _sql = "SELECT SQL_CALC_FOUND_ROWS gl.GroupState, m.Avatar,m.CardName,m.CardID,m.Mobile,l.CreateTime,l.BillCode,l.Source,l.DiscountMoney,l.TotalNum,l.Status,l.OrderType,l.Remark,l.Id,l.RefundTime,l.RefundReason,l.RefundRemark,l.RefundVoucher from tbl_order_log l \r\nLEFT JOIN tbl_member_card m on l.CompID=m.CompID and l.MemID=m.Id and l.CompID=m.CompID\r\nLEFT JOIN mp_groupbuying_log g on g.BillCode=l.BillCode and l.CompID=m.CompID\r\nLEFT JOIN mp_groupbuying_grouplog gl on gl.Id=g.GroupID and gl.CompID=g.CompID\r\nwhere {0} {1}; SELECT FOUND_ROWS() as total; ";

            // Paging uses the same offset rule as the other lists: page 2 with rows 10 gives LIMIT
            // 10, 10.
            var _sqlpage = string.Format("ORDER BY l.CreateTime desc  LIMIT {0}, {1}  ", page == 0 ? 0 : (page - 1) * rows, rows);
            var sql = string.Format(_sql, _where, _sqlpage);

            var outList = new MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<WxMallOrderOutputDto>(sql, out total, new { BillCodes = codes });
            if (outList == null || !outList.Any())
            {
                return new List<WxMallOrderOutputDto>();
            }
            return outList;
        }
        #endregion
    }
}
