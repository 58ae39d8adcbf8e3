/*
 * Assembles the print data for one order's triplicate slip within the current company: it loads
 * the order, rejects unsupported order types, and for type 22 orders fetches a call number. Each
 * order detail is joined with its goods, spec and flavor records to build one dynamic row.
 * Quantity and net money are summed into a combined block, with the total also spelled out in
 * Chinese. Template, rows and combined block are returned in a ToResultJson whose status becomes 1
 * only on this success path.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Utils.Printer;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 业务服务
    /// </summary>
    public partial class BusinessService : ServiceBase
    {

        #region 餐饮服务

        /// <summary>
        /// Id is the order key; every query below is also filtered by the current company ID, so an
        /// order of another company is not matched.
        /// </summary>
        public ToResultJson CreateTriplicate(string Id)
        {
            ToResultJson toResultJson = new ToResultJson
            {
                status = 0
            };
            dynamic dynamic = new ExpandoObject();
            OrderLog model = _OrderLogRepository.Single(m => m.CompID == _WorkContext.CompID && m.Id == Id, false);
            decimal num = 0m;
            decimal totalMoney = 0m;
            // Only order types 2, 5 and 22 go on: type 2 fails the outer test, type 22 passes it
            // but fails the inner one, and type 7 gets code 009901 with status still 0.
            if (model.OrderType != 2 && model.OrderType != 5)
            {
              
                if (model.OrderType != 22)
                {
                    toResultJson.code = "009901";
                    toResultJson.msg = "不支持此订单类型";
                    return toResultJson;
                }
            }

            string CallNo = string.Empty;
            if (model.OrderType == 22)
            {
                // Only CallNo is selected; if no log row exists CallNo stays empty and rows fall
                // back to their own goods code.
                RestaurantOrderLog restaurantOrderLog = _GarvetraDapperHelper.Instance.Single<RestaurantOrderLog>("select CallNo from tbl_restaurant_order_log where OrderId=@OrderId and CompID=@CompID ", new { OrderId = model.Id, CompID = _WorkContext.CompID });
                if (restaurantOrderLog != null)
                {
                    CallNo = restaurantOrderLog.CallNo;
                }
            }



            dynamic.template = this.GetTriplicateTemplateMsg(model);
            List<dynamic> list = new List<dynamic>();
            // Goods and specs are fetched once in bulk by the collected IDs, then matched per row
            // in memory rather than queried inside the loop.
            List<OrderDetail> list2 = this._OrderDetailRepository.Get(p => p.CompID == this._WorkContext.CompID && p.OrderID == model.Id, null, false);
            List<string> goodids = list2.Select(m => m.GoodsID).ToList();
            List<GoodsInfo> list3 = this._GoodsInfoRepository.Get(p => p.CompID == this._WorkContext.CompID && goodids.Contains(p.Id), null, false);
            dynamic combined = new ExpandoObject();
            if (list2 != null && list2.Count > 0)
            {
                List<string> ids = list2.Select(m => m.SpecsId).ToList();
                List<GoodsSpecs> list4 = this.
                _GoodsSpecsRepository.Get(m => m.CompID == _WorkContext.CompID && ids.Contains(m.Id), null, false);
                List<OrderDetailGoodsFlavor> flavorsList = this._OrderDetailGoodsFlavorRepository.Get(p => p.CompID == this._WorkContext.CompID && p.OrderID == model.Id, null, true);
                foreach (OrderDetail item in list2)
                {
                    dynamic dynamic2 = new ExpandoObject();


                    // A non-empty call number replaces the goods code on every row of the order.
                    if (!string.IsNullOrEmpty(CallNo)) //有呼叫号
                    {
                        dynamic2.GoodsCode = CallNo; //餐饮行业的标签打印都显示呼叫号

                    }
                    else
                    {
                        dynamic2.GoodsCode = item.GoodsCode;
                    }
                    dynamic2.GoodsName = item.GoodsName;
                    dynamic2.Unit = item.Unit;
                    dynamic2.DiscountMoney = item.DiscountPrice.RemoveZeroNum();
                    dynamic2.Number = item.Number.RemoveZeroNum();
                    // Row money is net of the line discount, e.g. TotalMoney 30 and DiscountAmount
                    // 5 give 25.
                    dynamic2.TotalMoney = (item.TotalMoney - item.DiscountAmount).RemoveZeroNum();
                    //规格
                    dynamic2.SpecsValue = "";
                    // Goods type 5 rows are labelled as a set meal and skip the goods, spec and
                    // flavor lookups.
                    if (item.GoodsType == 5)
                    {
                        dynamic2.SpecsValue = "套餐";
                    }
                    else
                    {
                        // SingleOrDefault expects at most one goods record per Id; a missing
                        // record leaves SpecsValue empty.
                        GoodsInfo goodsInfo = list3.SingleOrDefault(m => m.Id == item.GoodsID);
                        if (goodsInfo != null)
                        {
                            // SpecsType 0 uses the spec name stored on the goods itself; other
                            // types look up the row's own GoodsSpecs record and format its
                            // SpecsDetail.
                            if (goodsInfo.SpecsType == 0)
                            {
                                dynamic2.SpecsValue = goodsInfo.SpecsName;
                                dynamic2.GoodsFlavorStr = "";

                                var flavorModel = flavorsList.Find(p => p.OrderDetailID == item.Id);
                                if (flavorModel != null)
                                {
                                    dynamic2.GoodsFlavorStr = new GoodsFlavorService(_WorkContext).GetGoodsFlavorStr(flavorModel.GoodsFlavorJson, false);
                                }
                                // GoodsFlavorStr is added only to rows of SpecsType 0 goods, and
                                // SpecsName only when that flavor string is non-blank.
                                if (!string.IsNullOrWhiteSpace(dynamic2.GoodsFlavorStr))
                                {
                                    dynamic2.SpecsName = dynamic2.GoodsFlavorStr;
                                }
                            }
                            else if (!string.IsNullOrWhiteSpace(item.SpecsId))
                            {
                                GoodsSpecs goodsSpecs = list4.SingleOrDefault(m => m.Id == item.SpecsId);
                                if (goodsSpecs != null)
                                {
                                    dynamic2.SpecsValue = new GoodsSpecsService(_WorkContext).GetSpecsDetailStr(goodsSpecs.SpecsDetail);
                                }
                            }
                        }
                    }
                    list.Add(dynamic2);
                    num += item.Number;
                    // The money total adds the row's stored TotalMoney, which is the RemoveZeroNum
                    // result of the net amount, while the quantity adds the raw item.Number.
                    totalMoney += dynamic2.TotalMoney;
                }

            }
            // With no detail rows both sums stay 0 and the combined block is still built and
            // returned.
            combined.Number = num.RemoveZeroNum();
            combined.SumMoney = totalMoney.RemoveZeroNum();
            combined.CombinedStr = MoneyConvertChinese.MoneyToChinese(totalMoney.RemoveZero());
            dynamic.detaillist = list;
            dynamic.combined = combined;
            toResultJson.status = 1;
            toResultJson.code = "000000";
            toResultJson.data = dynamic;
            return toResultJson;
        }

        #endregion

    }


}
