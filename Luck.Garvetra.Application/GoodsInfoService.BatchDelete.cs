/*
 * Checks whether goods can be deleted in a batch, and queues that batch deletion as a background
 * task. IsCanBatchDeleteGoods splits a comma-separated id list and loads each goods record. It
 * then applies a shop-ownership test and GoodsIsAllowDeleteForBatch to each record, gathers one
 * remark per blocking reason, and folds these into a single message grouped by reason.
 * GoodsIsAllowDeleteForBatch runs company-scoped lookups over combos, count combos, resting
 * orders, venue orders, timed orders, gift card gifts, reservations and member levels, and returns
 * at the first one that blocks. BatchDeleteGoods does not re-run these checks; it only records a
 * task log entry holding the ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Luck.Common.Core;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.CacheStrategy;
using Luck.Garvetra.Data;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 公用商品信息业务实现类
    /// </summary>
    public partial class GoodsInfoService : ServiceBase
    {
        /// <summary>
        /// 验证是否能数据删除
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public ToResultJson IsCanBatchDeleteGoods(string ids)
        {
            // The ids are split without trimming. An empty input yields a single empty id, and a
            // repeated id is checked and reported once per occurrence.
            var bIds = new List<string>(ids.Split(','));
            List<GoodsBatchDeleteErrDto> errDataList = new List<GoodsBatchDeleteErrDto>();
            for (int i = 0; i < bIds.Count; i++)
            {
                var goodsID = bIds[i];
                // The lookup with true runs only when this lookup finds nothing, and only to give
                // the error row a readable name; if both fail, the raw id is shown instead.
                var modelJD = GetByID(goodsID, false);
                if (modelJD == null)
                {
                    var model = GetByID(goodsID, true);
                    errDataList.Add(new GoodsBatchDeleteErrDto() { GoodsName = model != null ? model.GoodsName : goodsID, Remark = "商品信息不存在" });
                    continue;
                }
                else
                {
                    // A goods record passes this test when it belongs to the current shop or when
                    // the current ShopID equals MShopID. There is no continue here, so a record
                    // from another shop still goes through the rule checks and can get a second
                    // remark.
                    if (_WorkContext.ShopID != modelJD.ShopID && _WorkContext.ShopID != _WorkContext.MShopID)
                    {
                        errDataList.Add(new GoodsBatchDeleteErrDto() { GoodsName = modelJD.GoodsName, Remark = "不属于当前登录的门店不能删除" });
                    }

                    // Status 0 means a rule blocked deletion, and its code picks the remark. Code
                    // 220101 is returned for both combo and count-combo use, so both get the same
                    // remark. A status-0 code with no matching case adds nothing to the list.
                    var code = GoodsIsAllowDeleteForBatch(modelJD);
                    if (code.status == 0)
                    {
                        switch (code.code)
                        {
                            case "220101":
                                errDataList.Add(new GoodsBatchDeleteErrDto() { GoodsName = modelJD.GoodsName, Remark = "被套餐占用不能删除" });
                                break;
                            case "220102":
                                errDataList.Add(new GoodsBatchDeleteErrDto() { GoodsName = modelJD.GoodsName, Remark = "被消费挂单单据占用不能删除" });
                                break;
                            case "220110":
                                errDataList.Add(new GoodsBatchDeleteErrDto() { GoodsName = modelJD.GoodsName, Remark = "被场地消费挂单单据占用不能删除" });
                                break;
                            case "220111":
                                errDataList.Add(new GoodsBatchDeleteErrDto() { GoodsName = modelJD.GoodsName, Remark = "被礼品卡兑换礼品占用不能删除" });
                                break;
                            case "220206":
                                errDataList.Add(new GoodsBatchDeleteErrDto() { GoodsName = modelJD.GoodsName, Remark = "存在预约项目不能删除" });
                                break;
                            case "220208":
                                errDataList.Add(new GoodsBatchDeleteErrDto() { GoodsName = modelJD.GoodsName, Remark = "被会员等级的初始计次项目占用不能删除" });
                                break;
                            case "220112":
                                errDataList.Add(new GoodsBatchDeleteErrDto() { GoodsName = modelJD.GoodsName, Remark = "被计时消费挂单单据占用不能删除" });
                                break;
                        }
                    }
                }
            }
            // The second phase buckets goods names by remark text into per-reason strings, each
            // name followed by a full-width comma.
            string msgResult = string.Empty;

            //商品不存在,字符串
            string goodsResult1 = string.Empty;
            //不属于当前登录的门店
            string goodsResult2 = string.Empty;
            //被套餐占用字符串
            string goodsResult3 = string.Empty;
            //被消费挂单单据占用字符串
            string goodsResult4 = string.Empty;
            //被计时消费挂单单据占用
            string goodsResult5 = string.Empty;
            ///被场地消费挂单单据占用
            string goodsResult6 = string.Empty;
            ////被礼品卡兑换礼品占用
            string goodsResult7 = string.Empty;
            ////预约项目
            string goodsResult8 = string.Empty;
            ////被会员等级的初始计次项目占用不能删除
            string goodsResult9 = string.Empty;
            for (int i = 0; i < errDataList.Count; i++)
            {
                // The match is on the exact remark text written in the first loop, so a change to
                // either side silently drops those names from the message. The order of reasons in
                // the final message follows the if blocks below, not this switch, so timed-order
                // conflicts (goodsResult5) come last.
                switch (errDataList[i].Remark)
                {
                    case "商品信息不存在":
                        goodsResult1 += errDataList[i].GoodsName + "，";
                        break;
                    case "不属于当前登录的门店不能删除":
                        goodsResult2 += errDataList[i].GoodsName + "，";
                        break;
                    case "被套餐占用不能删除":
                        goodsResult3 += errDataList[i].GoodsName + "，";
                        break;
                    case "被消费挂单单据占用不能删除":
                        goodsResult4 += errDataList[i].GoodsName + "，";
                        break;
                    case "被场地消费挂单单据占用不能删除":
                        goodsResult6 += errDataList[i].GoodsName + "，";
                        break;
                    case "被礼品卡兑换礼品占用不能删除":
                        goodsResult7 += errDataList[i].GoodsName + "，";
                        break;
                    case "存在预约项目不能删除":
                        goodsResult8 += errDataList[i].GoodsName + "，";
                        break;
                    case "被会员等级的初始计次项目占用不能删除":
                        goodsResult9 += errDataList[i].GoodsName + "，";
                        break;
                    case "被计时消费挂单单据占用不能删除":
                        goodsResult5 += errDataList[i].GoodsName + "，";
                        break;
                }
            }
            if (goodsResult1.Length > 0)
            {
                // This removes the trailing full-width comma, so "A，B，" becomes "A，B" before the
                // reason suffix and a full-width semicolon are appended.
                goodsResult1 = goodsResult1.Substring(0, goodsResult1.Length - 1);
                msgResult += goodsResult1 + "的商品信息不存在；";
            }
            if (goodsResult2.Length > 0)
            {
                goodsResult2 = goodsResult2.Substring(0, goodsResult2.Length - 1);
                msgResult += goodsResult2 + "不属于当前登录的门店不能删除；";
            }
            if (goodsResult3.Length > 0)
            {
                goodsResult3 = goodsResult3.Substring(0, goodsResult3.Length - 1);
                msgResult += goodsResult3 + "被套餐占用不能删除；";
            }
            if (goodsResult4.Length > 0)
            {
                goodsResult4 = goodsResult4.Substring(0, goodsResult4.Length - 1);
                msgResult += goodsResult4 + "被消费挂单单据占用不能删除；";
            }
            if (goodsResult6.Length > 0)
            {
                goodsResult6 = goodsResult6.Substring(0, goodsResult6.Length - 1);
                msgResult += goodsResult6 + "被场地消费挂单单据占用不能删除；";
            }
            if (goodsResult7.Length > 0)
            {
                goodsResult7 = goodsResult7.Substring(0, goodsResult7.Length - 1);
                msgResult += goodsResult7 + "被礼品卡兑换礼品占用不能删除；";
            }
            if (goodsResult8.Length > 0)
            {
                goodsResult8 = goodsResult8.Substring(0, goodsResult8.Length - 1);
                msgResult += goodsResult8 + "存在预约项目不能删除；";
            }
            if (goodsResult9.Length > 0)
            {
                goodsResult9 = goodsResult9.Substring(0, goodsResult9.Length - 1);
                msgResult += goodsResult9 + "被会员等级的初始计次项目占用不能删除；";
            }
            if (goodsResult5.Length > 0)
            {
                goodsResult5 = goodsResult5.Substring(0, goodsResult5.Length - 1);
                msgResult += goodsResult5 + "被计时消费挂单单据占用不能删除；";
            }
            if (msgResult.Length > 0)
            {
                // This drops the final full-width semicolon. For example, "A被套餐占用不能删除；" becomes
                // "A被套餐占用不能删除".
                msgResult = msgResult.Substring(0, msgResult.Length - 1);
            }
            // The status and code are the same whether or not anything blocks deletion. Callers
            // can tell the outcome only from the message: an empty string means every id passed.
            return new ToResultJson(0, "000001", msgResult);
        }

        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public ToResultJson BatchDeleteGoods(string ids)
        {

            // Nothing is deleted here. A task entry is created in Ready state with the raw id
            // string in MainCloumns and the task type ImportGoodsInfo, and the result is whatever
            // doTaskLogService.Add returns.
            DoTaskLogService doTaskLogService = new DoTaskLogService(this._WorkContext);
            DoTaskLog log = new DoTaskLog();
            log.MainCloumns = ids;
            log.TaskType = (int)DoTaskLog.TaskTypeEnum.ImportGoodsInfo;
            log.TaskState = (int)DoTaskLog.TaskStateEnum.Ready;
            log.IsExportDetail = 0;
            log.TaskName = "批量删除商品";
            log.ReportType = (int)DoTaskLog.ReportTypeEnum.关闭;
            return doTaskLogService.Add(log);
        }

        /// <summary>
        /// 业务逻辑是否能删除验证
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson GoodsIsAllowDeleteForBatch(GoodsInfo model)
        {
            // Only non-gift goods are checked. When IsGift is not 0, every rule is skipped and the
            // success result at the end is returned.
            if (model.IsGift == 0)//是否赠送项目
            {
                // The ids of the company's undeleted combos are loaded into memory first, and the
                // combo detail lines are then searched for this goods within those combos. If the
                // company has no combos, the detail lookup is skipped.
                List<string> comboIds = _ComboGoodsRepository.Get(p => p.CompID == this._WorkContext.CompID && p.IsDelete == 0).Select(p => p.Id).ToList();
                if (comboIds != null && comboIds.Any())
                {
                    if (_ComboDetailRepository.Contains(x => x.GoodsID == model.Id && comboIds.Contains(x.ComboID) && x.CompID == _WorkContext.CompID))
                        return new ToResultJson(0, "220101", "商品被套餐占用，不能删除");
                }

                //======================充次套餐
                List<string> countComboIds = _CountComboInfoRepository.Get(p => p.CompID == this._WorkContext.CompID && p.IsDelete == 0).Select(p => p.Id).ToList();
                // This is the same two-step pattern for count combos, and it reuses code 220101,
                // so the caller cannot tell it apart from an ordinary combo.
                if (countComboIds != null && countComboIds.Any())
                {
                    if (_CountComboDetailRepository.Contains(x => x.GoodsID == model.Id && countComboIds.Contains(x.ComboID) && x.CompID == _WorkContext.CompID))
                        return new ToResultJson(0, "220101", "商品被充次套餐占用，不能删除");
                }

                // Pending orders are those whose IsResting is not 无 and whose status is not 已取消.
                // The goods is blocked if any detail line of such an order references it.
                List<string> orders = _OrderLogRepository.Get(p => p.CompID == this._WorkContext.CompID && p.IsResting != OrderLog.IsRestingEnum.无 && p.Status != OrderLog.StatusEnum.已取消).Select(p => p.Id).ToList();
                if (orders != null && orders.Any())
                {
                    if (_OrderDetailRepository.Contains(p => p.CompID == this._WorkContext.CompID && orders.Contains(p.OrderID) && p.GoodsID == model.Id))
                        return new ToResultJson(0, "220102", "商品被消费挂单单据占用，不能删除");
                }


                //====================增加验证
                List<string> mainIds = _OrderVenueDetailRepository.Get(x => x.CompID == this._WorkContext.CompID && x.EndTime == 0).Select(x => x.Id).ToList();
                // Venue detail rows with EndTime 0 are collected by Id, and these ids are matched
                // against OrderDetail.OrderID to find the goods on them.
                if (mainIds != null && mainIds.Any())
                {
                    if (_OrderDetailRepository.Contains(x => x.CompID == this._WorkContext.CompID && mainIds.Contains(x.OrderID) && x.GoodsID == model.Id))
                        return new ToResultJson(0, "220110", "商品被场地消费挂单单据占用，不能删除");
                }
                // This selects the venue detail rows in the company whose Id is already in
                // mainIds, then runs the same detail-line lookup and returns the same code.
                List<string> otherIds = _OrderVenueDetailRepository.Get(x => x.CompID == this._WorkContext.CompID && mainIds.Contains(x.Id)).Select(x => x.Id).ToList();
                if (otherIds != null && otherIds.Any())
                {
                    if (_OrderDetailRepository.Contains(x => x.CompID == this._WorkContext.CompID && otherIds.Contains(x.OrderID) && x.GoodsID == model.Id))
                        return new ToResultJson(0, "220110", "商品被场地消费挂单单据占用，不能删除");
                }

                // Here the direction is reversed: the order ids come from timed detail lines that
                // reference this goods. The block applies only when one of those orders has
                // IsResting equal to 0.
                List<string> goodstimeIds = _OrderGoodsTimeDetailRepository.Get(x => x.CompID == _WorkContext.CompID && x.GoodsID == model.Id).Select(x => x.OrderID).ToList();
                if (goodstimeIds != null && goodstimeIds.Any())
                {
                    if (_OrderLogRepository.Contains(x => x.CompID == this._WorkContext.CompID && goodstimeIds.Contains(x.Id) && x.IsResting == 0))
                        return new ToResultJson(0, "220112", "商品被计时消费挂单单据占用，不能删除");
                }

                // An undeleted gift card gift entry that points at this goods blocks deletion.
                if (_MarketingGiftCardGiftRepository.Contains(p => p.CompID == _WorkContext.CompID && p.GoodsID == model.Id && p.IsDelete == 0))
                    return new ToResultJson(0, "220111", "商品被礼品卡兑换礼品占用，不能删除");

                // Reservation and member-level checks apply only to goods of type 项目.
                if (model.GoodsType == (int)GoodsInfo.GoodsTypeEnum.项目)
                {
                    #region 预约中项目
                    // All reservation items are fetched through
                    // ReservationItemService.GetAll(false) and then filtered in memory for this
                    // goods among items not marked deleted.
                    if (new ReservationItemService(_WorkContext).GetAll(false).Where(x => x.GoodsID == model.Id && x.IsDelete == 0).Any())
                        return new ToResultJson(0, "220206", "请先删除预约项目");
                    #endregion
                    //会员等级
                    if (_MemberLevelRepository.Contains(p => p.CompID == this._WorkContext.CompID && p.IsDelete == 0 && p.StartCount.Contains(model.Id)))
                        return new ToResultJson(0, "220208", "商品被会员等级的初始计次项目占用");
                }
            }


            // Status 1 with code 000000 is the only outcome that lets IsCanBatchDeleteGoods add no
            // rule-based remark for the item.
            return new ToResultJson(1, "000000", "操作成功");
        }
    }
}
