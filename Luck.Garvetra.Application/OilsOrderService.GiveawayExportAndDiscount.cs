/*
 * Builds export requests for the oil giveaway log and works out the discounts that apply to an oil
 * product for a member level. The export method does not run its query. It assembles a MySQL
 * SELECT from the filter DTO and the work context, then saves it on a new task log entry through
 * DoTaskLogService. The two discount methods each start from the same goods record, matched on
 * company, shop and OilGoodID, for price, flags and unit. They then use level-wide and per-goods
 * special rules, choosing between them in one method and listing every matching special rule in
 * the other.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Data.Entity;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Core;
using EmitMapper;
using Luck.Garvetra.DTO;
using Luck.Common.Utility;
using Luck.Garvetra.Data.Enums;
using Luck.Server.Application;

namespace Luck.Garvetra.Application
{
    public partial class OilsOrderService
    {
        /// <summary>
        ///  油品赠送导出 
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson ExportOilGiveawayLogReportList_Plan(OilGiveawayLogSearchDto inputDto, string date)
        {
            // Every filter fragment begins with " AND ", so the fragments chain after the fixed
            // "gg.CompID=" condition in any combination; with no filters set the clause is empty.
            var sbWhere = new StringBuilder();

            // STime and ETime are compared as bare numbers against CreateTime, and a value of 0 or
            // less leaves that side of the range open.
            if (inputDto.STime > 0)
            {
                sbWhere.AppendFormat(" AND gg.CreateTime>={0} ", inputDto.STime);
            }
            if (inputDto.ETime > 0)
            {
                sbWhere.AppendFormat(" AND gg.CreateTime<={0} ", inputDto.ETime);
            }

            // One search text is matched exactly against card ID, mobile, outer card ID and plate
            // number, and partially against the card holder's name.
            if (!string.IsNullOrWhiteSpace(inputDto.CardId))
            {
                sbWhere.AppendFormat(" AND (mc.CardID='{0}' OR mc.Mobile='{0}' OR mc.OutCardID='{0}' OR mc.PlateNumber='{0}' OR mc.CardName LIKE '%{0}%')", EscapeGiveawaySqlValue(inputDto.CardId));
            }

            if (!string.IsNullOrWhiteSpace(inputDto.BillCode))
            {
                sbWhere.AppendFormat(" AND gg.BillCode='{0}' ", EscapeGiveawaySqlValue(inputDto.BillCode));
            }

            if (!string.IsNullOrWhiteSpace(inputDto.GoodsCode))
            {
                sbWhere.AppendFormat(" AND (gg.GoodsCode='{0}' OR gg.GoodsName LIKE '%{0}%')", EscapeGiveawaySqlValue(inputDto.GoodsCode));
            }

            if (inputDto.GoodsType > 0)
            {
                sbWhere.AppendFormat(" AND gg.GoodsType={0}", inputDto.GoodsType);
            }

            // When the current shop is the main shop (ShopID equals MShopID), the caller may
            // choose a shop or leave it open. Any other shop is pinned to its own ShopID, ignoring
            // inputDto.ShopId.
            if (_WorkContext.ShopID == _WorkContext.MShopID)
            {
                //总店可按门店ID查
                if (!string.IsNullOrWhiteSpace(inputDto.ShopId))
                {
                    sbWhere.AppendFormat(" AND gg.ShopId='{0}' ", EscapeGiveawaySqlValue(inputDto.ShopId));
                }
            }
            else
            {
                //门店只能查自己门店的数据
                sbWhere.AppendFormat(" AND gg.ShopId='{0}' ", _WorkContext.ShopID);
            }

            if (!string.IsNullOrWhiteSpace(inputDto.MasterId))
            {
                sbWhere.AppendFormat(" AND gg.CreateUid='{0}' ", EscapeGiveawaySqlValue(inputDto.MasterId));
            }

            var sbOrder = string.Format(" ORDER BY gg.CreateTime desc  ");

            // GoodsType codes 1 and 2 become text labels in the result and anything else becomes
            // the third label. The trailing FOUND_ROWS() statement returns a total alongside the
            // rows for whoever later runs this text.
            string mainColumns = string.Format(@"SELECT gg.BillCode,mc.CardID,mc.CardName,gg.GoodsCode,gg.GoodsName,CASE WHEN gg.GoodsType = 1 THEN '普通商品' WHEN gg.GoodsType = 2 THEN '服务商品' ELSE '其他' END as  GoodsType,gg.GiveawayNum,u.UserName,s.ShopName,gg.CreateTime
from tbl_goods_giveaway_log gg LEFT JOIN tbl_member_card mc on gg.CompID=mc.CompID and gg.MemID=mc.Id 
LEFT JOIN tbl_user u on gg.CompID=u.CompID and gg.CreateUid=u.Id LEFT JOIN tbl_shop s on gg.CompID=s.CompID and gg.ShopID=s.Id where gg.CompID={0} {1} {2}; SELECT FOUND_ROWS() as total;", _WorkContext.CompID, sbWhere.ToString(), sbOrder);

            //父级日志
            var doTaskLogService = new DoTaskLogService(_WorkContext);
            // The built SQL travels in MainCloumns and the caller's date string in ChildCloumns.
            // The export itself happens later from this log row, so the SQL text must stand on its
            // own.
            var logEntity = new DoTaskLog();
            logEntity.MainCloumns = mainColumns;
            logEntity.ChildCloumns = date;
            logEntity.TaskType = (int)TaskTypeEnum.Export;//导出
            // TaskState 1 marks the task as started. The return value is whatever
            // DoTaskLogService.Add reports for the new row.
            logEntity.TaskState = 1;//开始
            logEntity.TaskName = TaskReportTypeEnum.Oil_Giveaway_List.ConvertToDesc() + "导出";
            logEntity.ReportType = (int)TaskReportTypeEnum.Oil_Giveaway_List;

            return doTaskLogService.Add(logEntity);
        }

        /// <summary>
        /// Doubles backslashes and single quotes so a value stays inside its quoted SQL literal.
        /// For example, O'Neil becomes O''Neil and a\b becomes a\\b. Null is passed through
        /// unchanged.
        /// </summary>
        private static string EscapeGiveawaySqlValue(string value)
        {
            return value == null ? value : value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// 普通商品折扣信息 
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public OilsDiscountDto GetOilsDiscountInfo(OilsDiscountFilter inputDto)
        {
            // Fields stay at their defaults when neither the goods record nor any discount rule is
            // found.
            var outDto = new OilsDiscountDto();

            //商品基本信息
            var oilsGoodsBasic = new OilsGoodsService(this._WorkContext).GetAll().Where(p => p.CompID == this._WorkContext.CompID && p.ShopID == this._WorkContext.ShopID && p.OilGoodID == inputDto.OilGoodID).FirstOrDefault();

            //单价
            if (oilsGoodsBasic != null)
            {
                //基本折扣
                outDto.UnitPrice = oilsGoodsBasic.UnitPrice;
                // When the time-limited price switch is 1, OilsSpecial replaces UnitPrice, so
                // callers receive the price currently in force.
                outDto.IsTimeLimitPriceChange = oilsGoodsBasic.IsTimeLimitPriceChange;

                //是否开启了限时价格
                if (oilsGoodsBasic.IsTimeLimitPriceChange == 1)
                {
                    outDto.UnitPrice = oilsGoodsBasic.OilsSpecial;
                }

                outDto.IsEnjoyDiscount = oilsGoodsBasic.IsEnjoyDiscount;
                outDto.IsEnjoyActivity = oilsGoodsBasic.IsEnjoyActivity;
                outDto.IsEnjoyCoupon = oilsGoodsBasic.IsEnjoyCoupon;
            }

            //商品特殊折扣
            //特殊折扣
            var oilsDiscountSpecrule = new OilsDiscountSpecruleSpecruleService(this._WorkContext).GetAll().Where(p => p.LevelID == inputDto.LevelID && p.OilGoodID == inputDto.OilGoodID && p.ShopID == this._WorkContext.ShopID).FirstOrDefault();
            if (oilsDiscountSpecrule != null)
            {
                outDto.ConsumMoney = oilsDiscountSpecrule.ConsumMoney;

                //按比例享受
                if (oilsDiscountSpecrule.ConsumType == 2 || oilsDiscountSpecrule.ConsumType == 4 || oilsDiscountSpecrule.ConsumType == 5)
                {
                    if (oilsDiscountSpecrule.ConsumMoney == 0)
                    {
                        outDto.ConsumMoney = 1;
                    }
                }
                outDto.ConsumType = oilsDiscountSpecrule.ConsumType;
                outDto.PointType = oilsDiscountSpecrule.PointType;
                outDto.Point = oilsDiscountSpecrule.Point;
                //添加单位
                outDto.Unit = oilsGoodsBasic != null ? oilsGoodsBasic.Unit : "";
            }
            else
            {
                // The fallback looks up the discount by LevelID alone, taking the first match from
                // OilsDiscountService.GetAll().
                var oilsDiscountList = new OilsDiscountService(this._WorkContext).GetAll();
                var oilsDiscount = oilsDiscountList.Where(p => p.LevelID == inputDto.LevelID).FirstOrDefault();
                if (oilsDiscount != null)
                {
                    outDto.ConsumMoney = oilsDiscount.ConsumMoney;
                    //按比例享受
                    if (oilsDiscount.ConsumType == 2 || oilsDiscount.ConsumType == 4 || oilsDiscount.ConsumType == 5)
                    {
                        if (oilsDiscount.ConsumMoney == 0)
                        {
                            outDto.ConsumMoney = 1;
                        }
                    }

                    outDto.ConsumType = oilsDiscount.ConsumType;
                    outDto.PointType = oilsDiscount.PointType;
                    outDto.Point = oilsDiscount.Point;
                    outDto.Unit = oilsGoodsBasic != null ? oilsGoodsBasic.Unit : "";
                }
            }
            return outDto;
        }

        /// <summary>
        /// 查询消费时的折扣信息 
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public OilsDiscountOutDto FindConsumeOilsDiscountInfo(OilsDiscountFilter inputDto)
        {
            // Unlike GetOilsDiscountInfo, this returns the level-wide discount and every matching
            // special rule together, so the consuming side can choose among them by threshold.
            var outDto = new OilsDiscountOutDto();

            //商品基本信息
            var oilsGoodsBasic = new OilsGoodsService(this._WorkContext).GetAll().Where(p => p.CompID == this._WorkContext.CompID && p.ShopID == this._WorkContext.ShopID && p.OilGoodID == inputDto.OilGoodID).FirstOrDefault();

            //单价
            if (oilsGoodsBasic != null)
            {
                //基本折扣
                outDto.UnitPrice = oilsGoodsBasic.UnitPrice;
                outDto.IsTimeLimitPriceChange = oilsGoodsBasic.IsTimeLimitPriceChange;

                //是否开启了限时价格
                if (oilsGoodsBasic.IsTimeLimitPriceChange == 1)
                {
                    outDto.UnitPrice = oilsGoodsBasic.OilsSpecial;
                }

                outDto.IsEnjoyDiscount = oilsGoodsBasic.IsEnjoyDiscount;
                outDto.IsEnjoyActivity = oilsGoodsBasic.IsEnjoyActivity;
                outDto.IsEnjoyCoupon = oilsGoodsBasic.IsEnjoyCoupon;
                //添加单位
                outDto.Unit = oilsGoodsBasic.Unit;
            }


            //基本折扣
            var oilsDiscountList = new OilsDiscountService(this._WorkContext).GetAll();
            // The level-wide discount is filled whenever one exists for the level, regardless of
            // whether special rules are present.
            var oilsDiscount = oilsDiscountList.Where(p => p.LevelID == inputDto.LevelID).FirstOrDefault();
            if (oilsDiscount != null)
            {
                outDto.ConsumMoney = oilsDiscount.ConsumMoney;
                //按比例享受
                if (oilsDiscount.ConsumType == 2 || oilsDiscount.ConsumType == 4 || oilsDiscount.ConsumType == 5)
                {
                    if (oilsDiscount.ConsumMoney == 0)
                    {
                        outDto.ConsumMoney = 1;
                    }
                }
                outDto.ConsumType = oilsDiscount.ConsumType;
                outDto.PointType = oilsDiscount.PointType;
                outDto.Point = oilsDiscount.Point;
            }

            // The top-level entry carries a threshold of 0, so it needs no minimum. The
            // threshold-bound rules go in SpecialDiscountList.
            outDto.ConsumThreshold = 0;

            //特殊折扣
            outDto.SpecialDiscountList = new List<OilsDiscountDto>();
            //特殊折扣
            var oilsDiscountSpecruleList = new OilsDiscountSpecruleSpecruleService(this._WorkContext).GetAll().Where(p => p.LevelID == inputDto.LevelID && p.OilGoodID == inputDto.OilGoodID && p.ShopID == this._WorkContext.ShopID);
            if (oilsDiscountSpecruleList != null && oilsDiscountSpecruleList.Any())
            {
                foreach (var item in oilsDiscountSpecruleList)
                {
                    // Each entry repeats the goods price, flags and unit, with the same
                    // time-limited price substitution, so it can be used alone without the parent
                    // object.
                    var specialDiscountOut = new OilsDiscountOutDto();

                    if (oilsGoodsBasic != null)
                    {
                        //基本折扣
                        specialDiscountOut.UnitPrice = oilsGoodsBasic.UnitPrice;
                        specialDiscountOut.IsTimeLimitPriceChange = oilsGoodsBasic.IsTimeLimitPriceChange;

                        //是否开启了限时价格
                        if (oilsGoodsBasic.IsTimeLimitPriceChange == 1)
                        {
                            specialDiscountOut.UnitPrice = oilsGoodsBasic.OilsSpecial;
                        }
                        specialDiscountOut.IsEnjoyDiscount = oilsGoodsBasic.IsEnjoyDiscount;
                        specialDiscountOut.IsEnjoyActivity = oilsGoodsBasic.IsEnjoyActivity;
                        specialDiscountOut.IsEnjoyCoupon = oilsGoodsBasic.IsEnjoyCoupon;
                        //添加单位
                        specialDiscountOut.Unit = oilsGoodsBasic.Unit;
                    }

                    specialDiscountOut.ConsumMoney = item.ConsumMoney;
                    // The same rule as for the level discount applies here: proportional types 2,
                    // 4 and 5 with ConsumMoney 0 are reported as 1.
                    if (item.ConsumType == 2 || item.ConsumType == 4 || item.ConsumType == 5)
                    {
                        if (item.ConsumMoney == 0)
                        {
                            specialDiscountOut.ConsumMoney = 1;
                        }
                    }
                    specialDiscountOut.ConsumType = item.ConsumType;
                    specialDiscountOut.PointType = item.PointType;
                    specialDiscountOut.Point = item.Point;

                    // ConsumThreshold and ThresholdType are copied only onto special entries,
                    // since the level-wide part has no threshold.
                    specialDiscountOut.ConsumThreshold = item.ConsumThreshold;
                    specialDiscountOut.ThresholdType = item.ThresholdType;

                    outDto.SpecialDiscountList.Add(specialDiscountOut);
                }
            }

            if (outDto.SpecialDiscountList != null && outDto.SpecialDiscountList.Any())
            {
                // Entries are sorted from the highest threshold down, so thresholds 100, 500 and
                // 200 come back as 500, 200, 100, and the first entry a purchase meets is the
                // highest one it reaches.
                outDto.SpecialDiscountList = outDto.SpecialDiscountList.OrderByDescending(p => p.ConsumThreshold).ToList();
            }

            return outDto;
        }
    }
}
