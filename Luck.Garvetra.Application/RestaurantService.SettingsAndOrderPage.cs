/*
 * Saves a shop's order-numbering rule and its back-kitchen settings, and pages the shop's
 * restaurant order log. Both save methods load the config row for the current company and shop
 * from _WorkContext and deep-copy it for a before/after log. They then apply the input, commit
 * through the shared unit of work, and log the commit result whether it succeeded or not.
 * SaveRestaurantRule also rewrites the call-number rule kept in a Redis list after a successful
 * commit. GetRestaurantOrderPage reads one page of orders plus a total count from MySQL, then
 * batch-loads their details and order logs to set flags and recompute totals.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Pay;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Order;
using Luck.Garvetra.DTO.Restaurant;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.SMS;
using Luck.Weixin.Application;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Transactions;
using System.Web;
using Luck.Garvetra.LogStrategy.MySql;
using Luck.Garvetra.CacheStrategy.Redis;
using Luck.Utils.Printer;
using Newtonsoft.Json;
using System.IO;
using Luck.Common.Couponsync;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 餐厅应用服务
    /// </summary>
    public partial class RestaurantService : ServiceBase
    {
        #region 保存点餐规则==SaveRestaurantRule
        /// <summary>
        /// 保存点餐规则
        /// </summary>
        public ToResultJson SaveRestaurantRule(RestaurantRuleInputDto dto)
        {

            // The rule is stored on the back-kitchen config row, looked up by company and shop
            // alone, without an Id.
            RestaurantBackKitchenConfig info = _RestaurantBackKitchenConfigRepository.Find(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID);
            if (info == null)
            {
                return new ToResultJson(0, "009905", "点餐规则信息不存在,请刷新页面后重试");
            }
            //先克隆出初始数据(日志记录)
            RestaurantBackKitchenConfig rawInfo = info.DeepCopyByReflect<RestaurantBackKitchenConfig>();

            info.RulesOrderNo = dto.RulesOrderNo;
            info.RulesOrderNoStart = dto.RulesOrderNoStart;
            info.ModifyTime = DateTime.Now.ToLongValue();
            info.ModifyUid = _WorkContext.UID;

            _RestaurantBackKitchenConfigRepository.Update(info);

            ToResultJson toResult = new ToResultJson();
            // The commit result becomes status 1 or 0, and the log below records that status, so
            // failed saves are logged too.
            toResult.status = _UnitOfWork.Commit() ? 1 : 0;

            //添加日志记录
            CreateLog(rawInfo, info, ActionsType.Edit, I18n.T("修改点餐规则"), "", (byte)toResult.status);

            if (toResult.status == 1)
            {
                #region 存储自定义叫号Redis
                try
                {
                    // ListLeftPop removes the head of the list keyed by company code, company and
                    // shop, and the updated rule is pushed back on the right below, so the list
                    // serves as a pop-then-push slot for the current rule. An exception here is
                    // rethrown after the database commit has already succeeded.
                    var CallNoRuls = LuckCache.CacheInstance.ListLeftPop($"RestaurantCallNoRuls:{_WorkContext.CompCode}:{_WorkContext.CompID}_{_WorkContext.ShopID}");
                    // A missing or blank entry means nothing is cached yet, so a fresh rule with
                    // an empty CallNo and an empty CallNoList is built.
                    if (string.IsNullOrWhiteSpace(CallNoRuls))
                    {
                        // RulesOrderNoStart is kept only for rule type 1; any other type stores an
                        // empty string.
                        RedisCacheRestaurantCallNoRulsDto RestaurantRuls = new RedisCacheRestaurantCallNoRulsDto()
                        {
                            RulesType = info.RulesOrderNo,
                            RulesOrderNoStart = (info.RulesOrderNo == 1 ? info.RulesOrderNoStart : ""),
                            CallNo = "",
                            CreateTime = DateTime.Now.ToShortValue(),
                            CallNoList = new List<string>()
                        };
                        LuckCache.CacheInstance.ListRightPush($"RestaurantCallNoRuls:{_WorkContext.CompCode}:{_WorkContext.CompID}_{_WorkContext.ShopID}", JsonConvert.SerializeObject(RestaurantRuls));
                    }
                    else
                    {
                        RedisCacheRestaurantCallNoRulsDto RestaurantRuls = JsonConvert.DeserializeObject<RedisCacheRestaurantCallNoRulsDto>(CallNoRuls);
                        // Same rule type: CallNo is cleared only when the start value changed. For
                        // example, cached start "100" and new start "200" clears CallNo, while an
                        // unchanged start keeps it. CallNoList is left as it is.
                        if (RestaurantRuls.RulesType == info.RulesOrderNo)
                        {
                            if (info.RulesOrderNoStart != RestaurantRuls.RulesOrderNoStart)
                            {
                                RestaurantRuls.CallNo = "";
                            }
                            RestaurantRuls.RulesOrderNoStart = (info.RulesOrderNo == 1 ? info.RulesOrderNoStart : "");
                        }
                        else
                        {
                            // A changed rule type always clears CallNo, and the start value is set
                            // again by the same type-1 rule.
                            RestaurantRuls.RulesType = info.RulesOrderNo;
                            RestaurantRuls.CallNo = "";
                            if (info.RulesOrderNo == 1)
                            {
                                RestaurantRuls.RulesOrderNoStart = info.RulesOrderNoStart;
                            }
                            else
                            {
                                RestaurantRuls.RulesOrderNoStart = "";
                            }
                        }
                        LuckCache.CacheInstance.ListRightPush($"RestaurantCallNoRuls:{_WorkContext.CompCode}:{_WorkContext.CompID}_{_WorkContext.ShopID}", JsonConvert.SerializeObject(RestaurantRuls));
                    }


                }
                catch (Exception)
                {
                    // Rethrows the exception unchanged, keeping its stack trace.
                    throw;
                }
                #endregion

                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }
        #endregion

        #region 保存后厨设置==SaveRestaurantBackKitchenConfig
        /// <summary>
        /// 保存后厨设置
        /// </summary>
        public ToResultJson SaveRestaurantBackKitchenConfig(RestaurantBackKitchenConfigDto dto)
        {
            // long.Parse throws on a null or non-numeric Id. The parsed Id is also part of the
            // lookup, so a config belonging to another shop is not found.
            long BKId = long.Parse(dto.Id);
            RestaurantBackKitchenConfig info = _RestaurantBackKitchenConfigRepository.Find(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID && p.Id == BKId);
            if (info == null)
            {
                return new ToResultJson(0, "009905", "后厨设置信息不存在,请刷新页面后重试");
            }
            //先克隆出初始数据(日志记录)
            RestaurantBackKitchenConfig rawInfo = info.DeepCopyByReflect<RestaurantBackKitchenConfig>();

            //设置更新
            info.EatForPay = dto.EatForPay;
            info.CallNo = dto.CallNo;
            info.AutoReceive = dto.AutoReceive;
            info.DiningMode = dto.DiningMode;
            info.AutoReceivePrint = dto.AutoReceivePrint;
            info.ModifyTime = DateTime.Now.ToLongValue();
            info.ModifyUid = _WorkContext.UID;

            _RestaurantBackKitchenConfigRepository.Update(info);

            //先清空门店后厨打印机设备与商品分类关系
            List<RestaurantBackKitchenPrintConfig> rawPrintChrLst = _RestaurantBackKitchenPrintConfigRepository.Get(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID && p.BackKitchenID == info.Id);
            // The old printer rows were captured above before this delete, so the log can show
            // them next to the new input.
            if (rawPrintChrLst != null && rawPrintChrLst.Any())
            {
                _RestaurantBackKitchenPrintConfigRepository.Delete(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID && p.BackKitchenID == info.Id);
            }

            //重建打印机设备与商品分类关系
            if (dto.BackKitchenPrintList != null && dto.BackKitchenPrintList.Any())
            {
                // Equipment is loaded by company only, not by shop.
                List<RestaurantEquipment> equipmentList = _RestaurantEquipmentRepository.Get(p => p.CompID == _WorkContext.CompID);
                // The inner join drops entries whose EquipmentID matches none of the company's
                // equipment. For example, if the input names equipment 7 and 9 and only 7 exists,
                // one row is rebuilt. Duplicate matches produce duplicate rows.
                var notPrintDeviceList = dto.BackKitchenPrintList.Join(equipmentList, p => p.EquipmentID, s => s.Id, (p, s) => new BackKitchenPrintConfigDto()
                {
                    EquipmentID = p.EquipmentID,
                    Quanity = p.Quanity,
                    PrinterClassIDs = p.PrinterClassIDs,
                    PrinterMode = p.PrinterMode,
                }).ToList();

                foreach (BackKitchenPrintConfigDto config in notPrintDeviceList)
                {
                    // Each rebuilt row gets a new Id from IdWorker and takes ShopID and CompID
                    // from the loaded config, not from the input.
                    var restaurantBackKitchenPrintConfig = new RestaurantBackKitchenPrintConfig()
                    {
                        Id = IdWorker.Current.nextId(false).ToLong(0),
                        BackKitchenID = info.Id,
                        EquipmentID = config.EquipmentID,
                        Quanity = config.Quanity,
                        PrinterClassIDs = config.PrinterClassIDs,
                        PrinterMode = config.PrinterMode,
                        ShopID = info.ShopID,
                        CompID = info.CompID
                    };
                    _RestaurantBackKitchenPrintConfigRepository.Create(restaurantBackKitchenPrintConfig);
                }
            }

            ToResultJson toResult = new ToResultJson();
            // The config update, the printer-row delete and the recreates all share this one
            // Commit call for their status.
            toResult.status = _UnitOfWork.Commit() ? 1 : 0;

            //添加日志记录
            CreateLog(new { before = rawInfo, beforePrintConfigs = rawPrintChrLst }, new { after = info, afterPrintConfigsBaseDTO = dto.BackKitchenPrintList }, ActionsType.Edit, I18n.T("保存后厨设置"), "", (byte)toResult.status);

            if (toResult.status == 1)
            {
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }
        #endregion


        #region 获取点餐台账分页列表==GetRestaurantOrderPage
        /// <summary>
        /// 获取点餐台账分页列表
        /// </summary>
        public List<RestaurantOrderLogPageDto> GetRestaurantOrderPage(int page, int rows, RestaurantOrderLogSearchDto dto, out int total)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append(" SELECT Id,BillCode,OrderCode,CreateTime,DeskNo,CallNo,RestaurantStatus,Status,");
            strSql.Append(" TotalMoney,OrderFlag,OrderId,UnionOrderId,OrderOpenID,RoomID FROM tbl_restaurant_order_log ");
            // Base filter: Status 5 is always excluded. OrderFlag 0 or 1 rows appear only at
            // Status 4, and OrderFlag 2 rows appear at any other status.
            strSql.Append(" where Status!=5 and ((OrderFlag in(0,1) and Status=4) or OrderFlag=2) ");
            // CompID is a number formatted into the SQL text, while ShopID and the string filters
            // below are bound as parameters from sqlParams.
            strSql.AppendFormat(" and CompID={0} and ShopID=@ShopID ", _WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(dto.STime))
            {
                // STime and ETime are parsed as long and compared inclusively against CreateTime.
                // A non-numeric value throws FormatException.
                strSql.AppendFormat(" and CreateTime>={0} ", long.Parse(dto.STime));
            }
            if (!string.IsNullOrWhiteSpace(dto.ETime))
            {
                strSql.AppendFormat(" and CreateTime<={0} ", long.Parse(dto.ETime));
            }
            if (!string.IsNullOrWhiteSpace(dto.RestaurantOrderCode))
            {
                // RestaurantOrderCode filters the BillCode column, while the BillCode input
                // filters the OrderCode column.
                strSql.Append(" and BillCode=@RestaurantOrderCode ");
            }
            if (!string.IsNullOrWhiteSpace(dto.BillCode))
            {
                strSql.Append(" and OrderCode=@BillCode ");
            }            
            if (!string.IsNullOrWhiteSpace(dto.SearchKey))
            {
                // Exact equality against either DeskNo or CallNo, with no partial match.
                strSql.Append(" and (DeskNo=@SearchKey or CallNo=@SearchKey) ");
            }
            if (!string.IsNullOrWhiteSpace(dto.AppSearchKey))
            {
                strSql.Append(" and (DeskNo=@AppSearchKey or CallNo=@AppSearchKey or BillCode=@AppSearchKey) ");
            }
            if (dto.RestaurantStatus > 0)
            {
                // Input status 1 to 4 maps to column value 0 to 3 (input minus one). For example,
                // 3 gives RestaurantStatus=2. Other positive values add no filter.
                switch (dto.RestaurantStatus)
                {
                    case 1:
                        strSql.Append(" and RestaurantStatus=0 ");
                        break;
                    case 2:
                        strSql.Append(" and RestaurantStatus=1 ");
                        break;
                    case 3:
                        strSql.Append(" and RestaurantStatus=2 ");
                        break;
                    case 4:
                        strSql.Append(" and RestaurantStatus=3 ");
                        break;
                }
            }
            // PayStatus 1 keeps Status 2, 3 or 4, and PayStatus 2 keeps Status 0 or 1. Any other
            // value leaves payment status unfiltered.
            if (dto.PayStatus == 1)
            {
                strSql.Append(" and Status in(2,3,4) ");
            }
            else if (dto.PayStatus == 2)
            {
                strSql.Append(" and Status in(0,1) ");
            }
            strSql.Append(" ORDER BY CreateTime desc  ");
            // The offset is (page-1)*rows, with page 0 treated like page 1. For example, page 3
            // with rows 20 gives LIMIT 40, 20.
            string pagelimit = string.Format(" LIMIT {0}, {1}  ", page == 0 ? 0 : (page - 1) * rows, rows);
            // SQL_CALC_FOUND_ROWS with FOUND_ROWS() returns the row count ignoring LIMIT in the
            // same batch. GetPaged reads the page from the first result and total from the second.
            string wrapSql = string.Format(" SELECT SQL_CALC_FOUND_ROWS * FROM  ({0}) tbl {1}; SELECT FOUND_ROWS() as total; ", strSql.ToString(), pagelimit);

            var sqlParams = new
            {
                ShopID = _WorkContext.ShopID,
                RestaurantOrderCode = dto.RestaurantOrderCode,
                BillCode = dto.BillCode,
                SearchKey = dto.SearchKey,
                AppSearchKey = dto.AppSearchKey
            };

            // Paging runs on the read connection string rather than through the repositories used
            // elsewhere.
            MySqlDapperRepository mysqlRepository = new MySqlDapperRepository(_WorkContext.ReadConnectString);
            List<RestaurantOrderLogPageDto> restaurantOrderPage = mysqlRepository.GetPaged<RestaurantOrderLogPageDto>(wrapSql, out total, sqlParams);

            // An empty page returns a new empty list; total has already been set by GetPaged.
            if (restaurantOrderPage == null || !restaurantOrderPage.Any())
            {
                return new List<RestaurantOrderLogPageDto>();
            }

            // Details and order logs for the whole page are fetched in two queries, one per table,
            // and matched in memory below.
            List<string> Ids = restaurantOrderPage.Select(p => p.Id).ToList();
            List<RestaurantOrderDetail> restaurantOrderDetails = _RestaurantOrderDetailRepository
                .Get(p => p.CompID == _WorkContext.CompID && Ids.Contains(p.RestaurantOrderId));

            List<string> orderIds = restaurantOrderPage.Select(p => p.OrderId).ToList();
            List<OrderLog> orderLogs = _OrderLogRepository.Get(p => p.CompID == _WorkContext.CompID && orderIds.Contains(p.Id));

            foreach (RestaurantOrderLogPageDto item in restaurantOrderPage)
            {
                // All three flags start at 0 and are raised only by the checks that follow.
                item.IsPay = 0;
                item.IsMainOrder = 0;
                item.IsLockOrder = 0;
                var currOrderLog = orderLogs.Find(p => p.Id == item.OrderId);
                // OrderFlag 0 or 1 always counts as a main order. With OrderFlag 2, only the row
                // whose Id equals its UnionOrderId counts, and only that row can be locked.
                if (item.OrderFlag == 0 || item.OrderFlag == 1)
                {
                    item.IsMainOrder = 1;
                }
                else
                {
                    if (item.Id == item.UnionOrderId && item.OrderFlag == 2)
                    {
                        item.IsMainOrder = 1;
                        // The lock check compares the order's Status column with the
                        // RestaurantStatus.USZDForKW value.
                        if (item.Status == (byte)RestaurantStatus.USZDForKW)
                        {
                            item.IsLockOrder = 1;
                        }
                    }
                }
                // IsPay is 1 only when the linked order log exists and its IsResting equals
                // IsRestingY; a missing log leaves it 0.
                if (currOrderLog != null && currOrderLog.IsResting == (byte)IsResting.IsRestingY)
                {
                    item.IsPay = 1;
                }
                // TotalMoney from the query is replaced. Each non-VirganLockDish detail adds
                // (Quanity + RefundedQty) * Price, so Quanity 2, RefundedQty 1 and Price 10 give
                // 30. DefaultIfEmpty makes an order with no such details sum to 0.
                item.TotalMoney = restaurantOrderDetails.Where(p => p.RestaurantOrderId == item.Id && p.GoodsType != (int)OrderDetailType.VirganLockDish).Select(it => (it.Quanity + it.RefundedQty) * it.Price)
                    .DefaultIfEmpty().Sum();

                if (restaurantOrderDetails.Any(p => p.RestaurantOrderId == item.Id && p.GoodsType == (int)OrderDetailType.VirganLockDish))
                {
                    // VirganLockDish details add their stored TotalMoney instead of a
                    // price-times-quantity figure. For example, 30 from ordinary dishes plus a
                    // lock detail of 15 gives 45.
                    item.TotalMoney += restaurantOrderDetails.Where(p => p.RestaurantOrderId == item.Id && p.GoodsType == (int)OrderDetailType.VirganLockDish).Sum(p => p.TotalMoney);
                }

                // An order counts as empty unless at least one of its details has a positive
                // Quanity, so orders whose quantities are all zero still show IsDetailEmpty 1.
                item.IsDetailEmpty = 1;
                if (restaurantOrderDetails.Any(p => p.RestaurantOrderId == item.Id && p.Quanity > 0))
                {
                    item.IsDetailEmpty = 0;
                }
            }

            return restaurantOrderPage;
        }

        #endregion
    }
}
