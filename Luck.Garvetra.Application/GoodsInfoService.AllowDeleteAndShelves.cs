/*
 * Decides whether a goods record may be deleted or taken off the shelf, and applies a shelf status
 * change. GoodsOnOrOffShelves loads the goods and runs GoodsIsAllowShelves only when the new
 * status is No. It then syncs reservation items, removes home page settings, stages the goods
 * update and commits through the shared unit of work before logging. GoodsIsAllowDelete and
 * GoodsIsAllowShelves each run a chain of repository lookups scoped to the company in
 * _WorkContext. They return status 0 with an error code on the first blocking reference, or status
 * 1 with "000000" when nothing blocks.
 */
using Dapper;
using EmitMapper;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Server.Domain;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.LogStrategy;
using MySql.Data.MySqlClient;
using Omu.ValueInjecter;
using System;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 商品服务类
    /// </summary>
    public partial class GoodsInfoService : ServiceBase
    {
        /// <summary>
        /// 检查商品是否允许删除
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private ToResultJson GoodsIsAllowDelete(GoodsInfo model)
        {
            // Goods with any other IsGift value skip every check and fall through to the success
            // result at the end.
            if (model.IsGift == (sbyte)GoodsIsGiftType.Origin)
            {
                // Ids of the company's non-deleted combos are gathered first, so the detail lookup
                // only counts references from combos still in use.
                var comboIds = _ComboGoodsRepository
                    .Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == (sbyte)YesOrNoType.No)
                    .Select(p => p.Id).ToList();
                // With no live combos, the detail lookup is skipped.
                if (comboIds != null && comboIds.Any())
                {
                    if (
                        _ComboDetailRepository.Contains(
                            x => x.GoodsID == model.Id && comboIds.Contains(x.ComboID) && x.CompID == _WorkContext.CompID))
                    {
                        // Returning here ends the chain, so the first blocking reference found
                        // decides which code the caller sees.
                        return new ToResultJson(0, "220101");
                    }
                }
                
                //储值套餐
                var countComboIds = _CountComboInfoRepository .Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == (sbyte)YesOrNoType.No).Select(p => p.Id).ToList();
                if (countComboIds != null && countComboIds.Any())
                {
                    if (
                        _CountComboDetailRepository.Contains(
                            x => x.GoodsID == model.Id && countComboIds.Contains(x.ComboID) && x.CompID == _WorkContext.CompID))
                    {
                        // Same check against count combos; it returns the same code as a combo
                        // reference but adds its own message.
                        return new ToResultJson(0, "220101","商品被充次套餐占用，不能删除");
                    }
                }

                // Orders that are resting, cancelled or invalid are left out, so goods referenced
                // only by such orders can still be deleted.
                var orders = _OrderLogRepository.Get(p =>
                    p.CompID == _WorkContext.CompID
                    && p.IsResting != (sbyte)YesOrNoType.Yes
                    && p.Status != (int)BillStatus.Cancel && p.Status != (int)BillStatus.Invalid)
                    .Select(p => p.Id).ToList();
                if (orders != null && orders.Any())
                {
                    if (
                        _OrderDetailRepository.Contains(
                            p => p.CompID == _WorkContext.CompID && orders.Contains(p.OrderID) && p.GoodsID == model.Id))
                    {
                        return new ToResultJson(0, "220102");
                    }
                }

                //场馆预约
                var mainIds = _OrderVenueDetailRepository.Get(x => x.CompID == _WorkContext.CompID && x.EndTime == 0).Select(x => x.Id).ToList();
                // Venue booking entries with EndTime of 0 supply ids that are matched against
                // order detail OrderID values.
                if (mainIds != null && mainIds.Any())
                {
                    if (
                       _OrderDetailRepository.Contains(
                           x => x.CompID == _WorkContext.CompID && mainIds.Contains(x.OrderID) && x.GoodsID == model.Id))
                    {
                        return new ToResultJson(0, "220110");
                    }
                }
                var otherIds = _OrderVenueDetailRepository.Get(x => x.CompID == _WorkContext.CompID && mainIds.Contains(x.Id)).Select(x => x.Id).ToList();
                if (otherIds != null && otherIds.Any())
                {
                    if (
                       _OrderDetailRepository.Contains(
                           x => x.CompID == _WorkContext.CompID && otherIds.Contains(x.OrderID) && x.GoodsID == model.Id))
                    {
                        return new ToResultJson(0, "220110");
                    }
                }

                // A non-deleted gift card gift that points at this goods blocks deletion.
                if (_MarketingGiftCardGiftRepository.Contains(p => p.CompID == _WorkContext.CompID && p.GoodsID == model.Id && p.IsDelete == (sbyte)YesOrNoType.No)){
                    return new ToResultJson(0, "220111");
                }

                // Reservation items are checked for live reservation entries and member level
                // settings; every other goods type is checked for remaining stock instead.
                if (model.GoodsType == (int)GoodsType.ReservationItem)
                {
                    //已经添加的预约项目，进行提示
                    var service = new ReservationItemService(_WorkContext);
                    // Entries are listed through ReservationItemService and filtered in memory by
                    // goods id and the non-deleted flag.
                    if (service.GetAll(false).Where(x => x.GoodsID == model.Id && x.IsDelete == (sbyte)YesOrNoType.No).Any())
                    {
                        return new ToResultJson(0, "220206");//预约项目存在,删除失败
                    }

                    //会员级别是否有设置(正常)
                    if (_MemberLevelRepository.Contains(
                        p => p.CompID == _WorkContext.CompID && p.IsDelete == (sbyte)YesOrNoType.No
                        && p.StartCount.Contains(model.Id)))
                    {
                        // Reached when a non-deleted member level's StartCount contains the goods
                        // id.
                        return new ToResultJson(0, "220208");
                    }
                }
                else
                {
                    /*普通商品 有库存不允许删除*/
                    var sql = string.Format("SELECT IFNULL(Sum(StockNum),0) AS TotalNum FROM `tbl_goods_stock` s LEFT JOIN `tbl_goods` g ON g.Id=s.GoodsID " +
                                            " LEFT JOIN tbl_goods_specs p ON p.Id=s.SpecsId  " +
                                            " WHERE g.IsDelete=0 AND ((g.SpecsType=1 AND p.IsDelete=0 ) or (g.SpecsType=0 AND 1=1)) AND g.CompId = {0}  AND g.GoodsType =1 " +
                                            " and s.GoodsID='{1}' ", _WorkContext.CompID, MySqlHelper.EscapeString(model.Id ?? string.Empty));

                    // The SQL sums StockNum over this goods' stock rows, counting only non-deleted
                    // goods of GoodsType 1 and, for goods with specs, only rows whose spec is not
                    // deleted; IFNULL turns an empty result into 0. For example, rows of 3 and -3
                    // sum to 0 and deletion passes, while any positive total blocks it. The id
                    // goes through MySqlHelper.EscapeString, with null replaced by an empty
                    // string, and the query runs on the read connection.
                    if (new MySqlDapperRepository(_WorkContext.ReadConnectString).Single<decimal>(sql) > 0)
                    {
                        return new ToResultJson(0, "220109");
                    }
                }
            }
            return new ToResultJson(1, "000000");
        }

        /// <summary>
        /// 上下架商品
        /// </summary>
        /// <param name="id"></param>
        /// <param name="shelf"></param>
        /// <returns></returns>
        public ToResultJson GoodsOnOrOffShelves(string id, byte shelf)
        {
            var model = GetByID(id, false);
            // An unknown id returns an error before anything is changed.
            if (model == null)
            {
                return new ToResultJson(0, "220205");
            }
            var result = new ToResultJson();
            // Only taking goods off the shelf is checked; putting them on the shelf is not blocked
            // here.
            if (shelf == (byte)YesOrNoType.No)
            {
                result = GoodsIsAllowShelves(model);
                // Status 0 means a blocking reference was found, and that result is returned
                // unchanged.
                if (result.status == 0)
                {
                    return result;
                }
            }
            var oldModel = model.DeepCopyByReflect();
            model.IsShelf = shelf;
            model.Modify(_WorkContext.User);
            // When a reservation item goes off the shelf, every reservation entry with this goods
            // id, whatever its delete flag, gets State set to Yes and is updated one at a time.
            if (model.GoodsType == (int)GoodsType.ReservationItem && shelf == (int)YesOrNoType.No)
            {
                //预约项目也要同步状态
                var service = new ReservationItemService(_WorkContext);
                var reservationItemModel = service.GetAll(false).Where(m => m.GoodsID == model.Id).ToList();
                if (reservationItemModel != null && reservationItemModel.Count > 0)
                {
                    reservationItemModel.ForEach(m => m.State = (int)YesOrNoType.Yes);
                    foreach (var item in reservationItemModel)
                    {
                        _ReservationItemRepository.Update(item);
                    }
                    // Runs only when at least one entry was changed.
                    service.RemoveCacheList();
                }
            }
            //删除首页商品设置
            if (model.IsShelf == (sbyte)YesOrNoType.No)
            {
                // Home page goods settings for this goods are deleted whenever it ends up off the
                // shelf.
                _IMpHomeSettingGoodRepository.Delete(m => m.CompID == _WorkContext.CompID && m.GoodsID == model.Id);
            }
            // The goods update, the reservation entry updates and the home setting delete are all
            // issued before the one Commit, whose result selects status 1 or status 0 with
            // "009902".
            _GoodsInfoRepository.Update(model);
            result = _UnitOfWork.Commit()
                ? new ToResultJson(1, "000000")
                : new ToResultJson(0, "009902");

            // The log is written whether the commit succeeded or not, carrying the commit's
            // status.
            CreateLog(null, model, ActionsType.Edit, I18n.T("商品管理"), "", (byte)result.status);
            return result;
        }

        /// <summary>
        /// 检查商品是否允许下架
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private ToResultJson GoodsIsAllowShelves(GoodsInfo model)
        {
            // Same rule as deletion: only Origin goods are checked.
            if (model.IsGift == (sbyte)GoodsIsGiftType.Origin)
            {
                //判断是否存在套餐
                var comboIds = _ComboGoodsRepository
                    .Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == (sbyte)YesOrNoType.No)
                    .Select(p => p.Id).ToList();

                //存在套餐
                if (comboIds != null && comboIds.Any())
                {//判断商品是否存在套餐中
                    // Membership in a live combo blocks going off the shelf, with a code distinct
                    // from the deletion code.
                    if (
                        _ComboDetailRepository.Contains(
                            x => x.GoodsID == model.Id && comboIds.Contains(x.ComboID) && x.CompID == _WorkContext.CompID))
                    {
                        return new ToResultJson(0, "220106");
                    }
                }

                //存在订单中
                var orders = _OrderLogRepository.Get(p =>
                                p.CompID == _WorkContext.CompID
                                && p.IsResting != (sbyte)YesOrNoType.Yes
                                && p.Status > (int)BillStatus.Undone)
                    .Select(p => p.Id).ToList();
                // Here orders count when they are not resting and their Status is greater than
                // Undone, a different filter from the one the deletion check uses.
                if (orders != null && orders.Any())
                {
                    if (
                        _OrderDetailRepository.Contains(
                            p => p.CompID == _WorkContext.CompID && orders.Contains(p.OrderID) && p.GoodsID == model.Id))
                    {
                        return new ToResultJson(0, "220209");
                    }
                }

                // Reservation items are blocked by member level settings; other goods are blocked
                // by a live member count card with Number above 0, so a card whose Number is 0
                // does not block.
                if (model.GoodsType == (int)GoodsType.ReservationItem)
                {
                    //会员级别是否有设置(正常)
                    if (_MemberLevelRepository.Contains(
                        p => p.CompID == _WorkContext.CompID
                        && p.IsDelete == (sbyte)YesOrNoType.No && p.StartCount.Contains(model.Id)))
                    {
                        return new ToResultJson(0, "220208");
                    }
                }
                else
                {
                    //会员次卡是否有设置(正常) 
                    if (_MemberCountCardRepository.Contains(p =>
                              p.CompID == _WorkContext.CompID && p.GoodsID == model.Id
                              && p.Number > 0 && p.IsDelete == (sbyte)YesOrNoType.No))
                    {
                        return new ToResultJson(0, "220207");
                    }
                }

            }
            // Reached when nothing blocks or when the goods is not an Origin item.
            return new ToResultJson(1, "000000");
        }

    }
}
