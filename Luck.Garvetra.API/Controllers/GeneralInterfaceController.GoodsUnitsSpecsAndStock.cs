/*
 * Exposes goods-management POST actions on a partial API controller: count-combo packages, batch
 * goods deletion, packaging units, spec keys and values, suppliers, secondary codes, stock lookup,
 * stock-in and stock counting, and member count-card extension. Each action loads the
 * ChainWorkContext from the request properties into the shared _WorkContext field and fails with
 * 009901 when it is null. Most then parse the JSON text under "ApiActionParameters" into a string
 * dictionary or a DTO. After validation each action builds a fresh service from that context and
 * returns a ToResultJson; the bound param_style body is never read.
 */
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.Application;
using Luck.Garvetra.Application.Goods;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Goods;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace Luck.Garvetra.API.Controllers
{
    /// <summary>
    /// 商品信息相关数据接口
    /// </summary>
    public partial class GeneralInterfaceController : ApiController
    {
        /// <summary>
        /// 【商品管理】【保存】次卡套餐启用/禁用
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SetCountComboByIsEnable([FromBody] string param_style)
        {
            // Every action begins by copying the work context from the request properties into the
            // shared _WorkContext field. Each service below is built from that field, so this
            // assignment must run before any service call.
            this._WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            // A null context stops the request with failure code 009901 before any parameter is
            // read.
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            // Inputs come from the JSON text stored under "ApiActionParameters", not from
            // param_style. It is parsed into a flat string dictionary, so every value arrives as a
            // string and must be converted by hand.
            var parameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());
            string Id = string.Empty;
            string IsEnable = string.Empty;
            // Both keys are required, and a missing key is rejected the same way as an empty
            // value. Id fails with 990003, while IsEnable fails with 009904 and a message.
            if (!parameters.TryGetValue("Id", out Id) || string.IsNullOrEmpty(Id))
                return new ToResultJson(0, "990003");
            if (!parameters.TryGetValue("IsEnable", out IsEnable) || string.IsNullOrEmpty(IsEnable))
                return new ToResultJson(0, "009904", "参数不能为空");

            int i_IsEnable = 0;
            // IsEnable must be an integer string. For example, "1" becomes 1 and is passed on,
            // while "yes" or "1.0" fails TryParse and returns 009901. The number is not
            // range-checked here.
            if (!int.TryParse(IsEnable, out i_IsEnable))
                return new ToResultJson(0, "009901");
            // The service builds the whole response, and its result is returned unchanged.
            return new CountComboGoodsService(_WorkContext).SetCountComboByIsEnable(Id, i_IsEnable);
        }

        /// <summary>
        /// 【商品管理】【保存】商品批量删除判断
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson IsCanBatchDeleteGoods([FromBody] string param_style)
        {
            this._WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            // The try block turns any exception from the task check, the parsing or the service
            // into a 009901 failure that carries the exception message and the exception object.
            try
            {
                //判断是否有进行中的任务
                bool isCanReturn = new DoTaskLogService(_WorkContext).HasTask(20, 0);
                // When HasTask(20, 0) reports true, the request is refused before Ids is even
                // read. A pending task therefore blocks the check whatever the input is.
                if (isCanReturn)
                {
                    return new ToResultJson(0, "009901", "已存在进行中的任务，请等待完成");
                }
                // Ids is taken as a single string; any splitting into individual identifiers is
                // left to GoodsInfoService.
                var parameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());
                string Ids = string.Empty;
                if (!parameters.TryGetValue("Ids", out Ids) || string.IsNullOrEmpty(Ids))
                    return new ToResultJson(0, "990003");

                return new GoodsInfoService(_WorkContext).IsCanBatchDeleteGoods(Ids);
            }
            catch (Exception ex)
            {
                return new ToResultJson(0, "009901", ex.Message, ex);
            }
        }

        /// <summary>
        /// 【商品管理】【保存】商品批量删除
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson BatchDeleteGoods([FromBody] string param_style)
        {
            this._WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            try
            {
                //判断是否有进行中的任务
                bool isCanReturn = new DoTaskLogService(_WorkContext).HasTask(20, 0);
                // BatchDeleteGoods repeats the HasTask(20, 0) gate and the Ids rule of
                // IsCanBatchDeleteGoods. A client that passed the check endpoint can still be
                // refused here if a task became active in between.
                if (isCanReturn)
                {
                    return new ToResultJson(0, "009901", "已存在进行中的任务，请等待完成");
                }
                var parameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());
                string Ids = string.Empty;
                if (!parameters.TryGetValue("Ids", out Ids) || string.IsNullOrEmpty(Ids))
                    return new ToResultJson(0, "990003");

                // The deletion itself is delegated whole; this method only guards and forwards.
                return new GoodsInfoService(_WorkContext).BatchDeleteGoods(Ids);
            }
            catch (Exception ex)
            {
                // Failures report the exception message, unlike the spec save actions, which
                // return a bare 009901.
                return new ToResultJson(0, "009901", ex.Message, ex);
            }
        }
        /// <summary>
        /// 获取包装单位集合
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetGoodsUnitList([FromBody] string param_style)
        {
            this._WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            // Reads every packaging unit for the current context, without paging or filters.
            var list = new VIPGoodsUnitService(_WorkContext).GetListAll();
            // An empty list triggers seeding. The full set from GoodsUnitService.GetAll(false)
            // goes to AddLog, whose out parameter replaces list. The first call for a context
            // therefore returns the seeded units rather than nothing.
            if (list.Count == 0)
            {
                var lsT = new GoodsUnitService().GetAll(false);
                new VIPGoodsUnitService(_WorkContext).AddLog(lsT, out list);
            }
            // Only units with IsEnable equal to 0 are returned. For example, five units with two
            // at IsEnable 1 yield three. The filter runs after seeding, so seeded units follow the
            // same rule.
            list = list.Where(p => p.IsEnable == 0).ToList();
            // For a MasterStore login, the Id of every returned unit is set to 0 on the in-memory
            // objects before serialization. Clients of that source therefore never receive the
            // stored identifiers.
            if (_WorkContext.Source == LoginSource.MasterStore)
            {
                list.ForEach(p => p.Id = 0);
            }
            return new ToResultJson(1, "000000", "操作成功", list);
        }
        /// <summary>
        /// 获取包装单位集合
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetGoodsUnitListAll([FromBody] string param_style)
        {
            // Here the parameters are parsed before the context is loaded and checked.
            var parameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());

            this._WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            // When a key is absent, the out variable becomes null. page and rows go straight to
            // int.Parse with no defaults, so callers must send both as integer strings.
            parameters.TryGetValue("page", out string page);
            parameters.TryGetValue("rows", out string rows);
            string searchKey = string.Empty;
            // searchKey starts as string.Empty, but TryGetValue sets it to null when SearchKey is
            // missing. Both values count as "no search" below.
            parameters.TryGetValue("SearchKey", out searchKey);
            int Total = 0;
            var list = new VIPGoodsUnitService(_WorkContext).GetListAll(int.Parse(page), int.Parse(rows), searchKey, out Total);
            // Seeding runs only when nothing came back and there is no search key. With a key, an
            // empty page simply means no match. After AddLog the same page is queried again, so
            // total and rows reflect the seeded data.
            if ((list.Count == 0) && (string.IsNullOrEmpty(searchKey)))
            {
                var lsT = new GoodsUnitService().GetAll(false);
                new VIPGoodsUnitService(_WorkContext).AddLog(lsT);
                list = new VIPGoodsUnitService(_WorkContext).GetListAll(int.Parse(page), int.Parse(rows), searchKey, out Total);
            }
            if (_WorkContext.Source == LoginSource.MasterStore)
            {
                // The masking matches GetGoodsUnitList, but Id here is a string and becomes "0".
                // This variant applies no IsEnable filter.
                list.ForEach(p => p.Id = "0");
            }

            // The paged shape is {total, rows}, with an empty message.
            return new ToResultJson(1, "000000", "", new { total = Total, rows = list });
        }
        /// <summary>
        /// 获取商品规格键集合
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetGoodsSpecsKeyPage([FromBody] string param_style)
        {
            this._WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            var parameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());
            string mkey = string.Empty;
            // Key is optional. When it is absent, mkey is null and is passed to the service as
            // null.
            parameters.TryGetValue("Key", out mkey);
            string sPage = string.Empty;
            string sRows = string.Empty;
            int iPage = 0;
            int iRows = 0;
            // Page and Rows default to 1 and 20 when they are missing or empty. Values that are
            // present but not integers are rejected: 990001 for the page and 990002 for the rows.
            // For example, Page "abc" returns 990001, and an absent Rows gives 20 rows.
            if (!parameters.TryGetValue("Page", out sPage) || string.IsNullOrEmpty(sPage))
                sPage = "1";
            if (!parameters.TryGetValue("Rows", out sRows) || string.IsNullOrEmpty(sRows))
                sRows = "20";
            if (!int.TryParse(sPage, out iPage))
                return new ToResultJson(0, "990001");
            if (!int.TryParse(sRows, out iRows))
                return new ToResultJson(0, "990002");
            int total = 0;
            // The service fills total through its out parameter, and it is returned next to the
            // rows.
            var list = new GoodsSpecsKeyService(_WorkContext).GetByPaged(iPage, iRows, out total, mkey);
            return new ToResultJson(1, "000000", "操作成功", new { total = total, rows = list });
        }
        /// <summary>
        /// 获取商品规格键集合
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetGoodsSpecsKeyList([FromBody] string param_style)
        {
            this._WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            // An unpaged list for selection controls; no parameters are read.
            var list = new GoodsSpecsKeyService(_WorkContext).GetSelData();
            return new ToResultJson(1, "000000", "操作成功", list);
        }
        /// <summary>
        /// 获取商品规格键实体
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetGoodsSpecsKeyInfo([FromBody] string param_style)
        {
            this._WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            var parameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());
            string id = string.Empty;
            // SpecsID is required and identifies the spec key itself.
            if (!parameters.TryGetValue("SpecsID", out id) || string.IsNullOrEmpty(id))
                return new ToResultJson(0, "990003", "商品规格键ID不能为空");
            // Whatever GetByID returns is wrapped with code 000000; this method does no not-found
            // check.
            var ginfo = new GoodsSpecsKeyService(_WorkContext).GetByID(id);
            return new ToResultJson(1, "000000", "操作成功", ginfo);
        }
        /// <summary>
        /// 保存商品规格键
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveGoodsSpecsKeyInfo([FromBody] string param_style)
        {
            this._WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            try
            {
                // The whole parameter text is deserialized into GoodsSpecsKeyInputDto, so its JSON
                // property names must match that DTO.
                var info = JsonConvert.DeserializeObject<GoodsSpecsKeyInputDto>(base.Request.Properties["ApiActionParameters"].ToString());
                if (info is null)
                    return new ToResultJson(0, "009901");
                // A null or empty Id selects creation; any non-empty Id selects an update of that
                // record.
                if (string.IsNullOrEmpty(info.Id))
                {
                    return new GoodsSpecsKeyService(_WorkContext).Create(info);
                }
                else
                {
                    return new GoodsSpecsKeyService(_WorkContext).Update(info);
                }

            }
            catch
            {
                // Any exception, including a JSON parse error, collapses to a bare 009901 with no
                // message.
                return new ToResultJson(0, "009901");
            }
        }
        /// <summary>
        /// 删除商品规格键
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson DeleteGoodsSpecsKeyInfo([FromBody] string param_style)
        {
            this._WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            var parameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());
            string id = string.Empty;
            if (!parameters.TryGetValue("SpecsID", out id) || string.IsNullOrEmpty(id))
                return new ToResultJson(0, "990003", "商品规格键ID不能为空");
            // The id is forwarded, and the service result is returned unchanged.
            return new GoodsSpecsKeyService(_WorkContext).Delete(id);
        }

        #region 商品规格值集合
        /// <summary>
        /// 获取商品规格值集合
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetGoodsSpecsValueList([FromBody] string param_style)
        {
            this._WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            var parameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());
            string id = string.Empty;
            // Here SpecsID names the parent spec key, and the values belonging to that key are
            // listed.
            if (!parameters.TryGetValue("SpecsID", out id) || string.IsNullOrEmpty(id))
                return new ToResultJson(0, "990003", "商品规格键ID不能为空");
            var list = new GoodsSpecsValueService(_WorkContext).GetListByKey(id);
            return new ToResultJson(1, "000000", "操作成功", list);
        }
        /// <summary>
        /// 获取商品规格值实体信息
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetGoodsSpecsValueInfo([FromBody] string param_style)
        {
            this._WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            var parameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());
            string id = string.Empty;
            // Value endpoints use "ID" for the value's own identifier, which is separate from the
            // "SpecsID" used for the parent key.
            if (!parameters.TryGetValue("ID", out id) || string.IsNullOrEmpty(id))
                return new ToResultJson(0, "990003", "商品规格值ID不能为空");
            var ginfo = new GoodsSpecsValueService(_WorkContext).GetByID(id);
            return new ToResultJson(1, "000000", "操作成功", ginfo);
        }
        /// <summary>
        /// 保存商品规格值信息
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveGoodsSpecsValue([FromBody] string param_style)
        {
            this._WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            try
            {
                var dto = JsonConvert.DeserializeObject<GoodsSpecsValueInputDto>(base.Request.Properties["ApiActionParameters"].ToString());
                // A value must belong to a key. A null DTO or a blank SpecsId (whitespace counts
                // as blank) fails with 009901 before create or update is chosen.
                if (dto == null || string.IsNullOrWhiteSpace(dto.SpecsId))
                    return new ToResultJson(0, "009901");
                // The spec key rule applies: an empty Id creates a value, and any other Id updates
                // one.
                if (string.IsNullOrEmpty(dto.Id))
                {
                    return new GoodsSpecsValueService(_WorkContext).Create(dto);
                }
                else
                {
                    return new GoodsSpecsValueService(_WorkContext).Update(dto);
                }

            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
        }
        /// <summary>
        /// 删除商品规格值信息
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson DeleteGoodsSpecsValueInfo([FromBody] string param_style)
        {
            this._WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            var parameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());
            string id = string.Empty;
            // As in GetGoodsSpecsValueInfo, the value is addressed by "ID", not by "SpecsID".
            if (!parameters.TryGetValue("ID", out id) || string.IsNullOrEmpty(id))
                return new ToResultJson(0, "990003", "商品规格值ID不能为空");
            return new GoodsSpecsValueService(_WorkContext).Delete(id);
        }

        #endregion

        #region 商品供应商
        /// <summary>
        /// Returns all suppliers by requesting page 1 with 1,000,000 rows and empty filter
        /// arguments. The total is discarded and only the list is returned.
        /// </summary>
        [HttpPost]
        public ToResultJson GetSupplierList([FromBody] string param_style)
        {
            this._WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            int total = 0;
            var list = new SupplierInfoService(_WorkContext).GetByPaged(1, 1000000, out total, "", "");
            return new ToResultJson(1, "000000", "操作成功", list);
        }
        #endregion

        #region 商品副码
        /// <summary>
        /// 获取副码集合byGoodsID
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetGoodsSecondaryCodeByGoodsID([FromBody] string param_style)
        {
            this._WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            var parameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());
            string GoodsID = string.Empty;
            // GoodsID is required; a missing or empty value returns 990003.
            if (!parameters.TryGetValue("GoodsID", out GoodsID) || string.IsNullOrEmpty(GoodsID))
                return new ToResultJson(0, "990003", "商品ID不能为空");
            // The service result for this goods id is returned directly as the data.
            var pagedCount = new GoodsSecondaryCodeService(_WorkContext).GetListByGoodsId(GoodsID);
            return new ToResultJson(1, "000000", "操作成功", pagedCount);
        }
        /// <summary>
        /// 判断副码是否可用
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson CheakGoodsSecondaryCode([FromBody] string param_style)
        {
            this._WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            var parameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());
            string SecondaryCode = string.Empty;
            if (!parameters.TryGetValue("SecondaryCode", out SecondaryCode) || string.IsNullOrEmpty(SecondaryCode))
                return new ToResultJson(0, "990003", "商品副码不能为空");
            string SpecsID = string.Empty;
            // SpecsID is optional. When it is missing, the out parameter sets it to null, and
            // IsHaveCode receives null.
            parameters.TryGetValue("SpecsID", out SpecsID);
            var result = new GoodsSecondaryCodeService(_WorkContext).IsHaveCode(SecondaryCode, SpecsID);
            // The response code is 000000 whatever the check finds, so the client reads
            // availability from the data.
            return new ToResultJson(1, "000000", "操作成功", result);
        }

        #endregion

        #region 商品库存信息
        /// <summary>
        /// 获取单个商品信息(单码/副码/简称)
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetStockGoodsList([FromBody] string param_style)
        {
            this._WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            var parameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());
            string Code = string.Empty;
            // Code is optional and becomes null when absent. It is passed unchanged to whichever
            // lookup runs below.
            parameters.TryGetValue("Code", out Code);
            string isAllocationStr = string.Empty;
            parameters.TryGetValue("IsAllocation", out isAllocationStr);//0:不查找调拨单1:查找调拨单
            string disposeStr = string.Empty;
            // Type must be present and parse as an integer; a missing or non-numeric value returns
            // 220601.
            if (!parameters.TryGetValue("Type", out disposeStr))//0:库存清零1：库存入账
                return new ToResultJson(0, "220601");
            int dispose = 0;
            if (!int.TryParse(disposeStr, out dispose))//0:库存清零1：库存入账
                return new ToResultJson(0, "220601");
            string sPage = string.Empty;
            string sRows = string.Empty;
            int iPage = 0;
            int iRows = 0;
            // Page and Rows are optional. Absent or non-numeric values fall back to 0, and Rows
            // then decides between a paged list and a single lookup.
            parameters.TryGetValue("Page", out sPage);
            parameters.TryGetValue("Rows", out sRows);
            if (!int.TryParse(sPage, out iPage))
                iPage = 0;
            if (!int.TryParse(sRows, out iRows))
                iRows = 0;
            // Only Type 0 takes this branch; any other integer, such as 2 or -1, goes to the
            // stock-in branch.
            if (dispose == 0)//库存清零
            {
                int total = 0;
                // Rows above 0 means a paged search. For example, Type 0, Rows 10 and IsAllocation
                // "1" call GetGoodsPageListForAllocation for page iPage with 10 rows.
                if (iRows > 0)
                {
                    // Only the exact string "1" selects the allocation variant. "0", "true" or a
                    // missing value use the plain lookup.
                    if (isAllocationStr == "1")
                    {
                        var result = new GoodsStockService(_WorkContext).GetGoodsPageListForAllocation(iPage, iRows, out total, Code, "");
                        return new ToResultJson(1, "000000", "操作成功", new { total = total, rows = result });
                    }
                    else
                    {
                        var result = new GoodsStockService(_WorkContext).GetGoodsPageList(iPage, iRows, out total, Code, "");
                        return new ToResultJson(1, "000000", "操作成功", new { total = total, rows = result });
                    }

                }
                else
                {
                    // With Rows 0 or missing, a single record is looked up by Code, and the same
                    // IsAllocation rule picks the variant.
                    if (isAllocationStr == "1")
                    {
                        var result7 = new GoodsStockService(_WorkContext).GetModelByKeyForAllocation(Code);
                        return new ToResultJson(1, "000000", "操作成功", result7);
                    }
                    else
                    {
                        var result1 = new GoodsStockService(_WorkContext).GetModelByKey(Code);
                        return new ToResultJson(1, "000000", "操作成功", result1);
                    }

                }
            }
            else
            {
                int total = 0;
                // The stock-in branch ignores IsAllocation. Rows above 0 returns a {total, rows}
                // page; otherwise a single record by Code is returned.
                if (iRows > 0)
                {
                    var result = new GoodsStockService(_WorkContext).GetGoodsPageListByStockIn(iPage, iRows, out total, Code, "");
                    return new ToResultJson(1, "000000", "操作成功", new { total = total, rows = result });
                }
                else
                {
                    var result = new GoodsStockService(_WorkContext).GetModelByStockIn(Code);
                    return new ToResultJson(1, "000000", "操作成功", result);
                }
            }
        }

        #region 库存入账
        /// <summary>
        /// 库存入账
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        public ToResultJson GoodsStockIn([FromBody] string param_style)
        {
            this._WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            // The parameter text is read as an order header plus detail lines.
            var parameters = JsonConvert.DeserializeObject<GoodsStockInInputDto>(base.Request.Properties["ApiActionParameters"].ToString());
            // A null DTO, a missing order, or a detail list that is null or empty returns 009901.
            // At least one detail line is required.
            if (parameters == null || parameters.Order == null || parameters.Details == null || !parameters.Details.Any())
                return new ToResultJson(0, "009901");
            // The order and its details are passed separately to StockIn, and its result is
            // returned as is.
            return new InventoryService(_WorkContext).StockIn(parameters.Order, parameters.Details);
        }
        /// <summary>
        /// 商品盘点
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        public ToResultJson GoodsInventory([FromBody] string param_style)
        {
            this._WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            // Stock counting uses the same order and detail shape and the same validation as
            // stock-in.
            var parameters = JsonConvert.DeserializeObject<GoodsInventoryDto>(base.Request.Properties["ApiActionParameters"].ToString());
            if (parameters == null || parameters.Order == null || parameters.Details == null || !parameters.Details.Any())
                return new ToResultJson(0, "009901");
            // The validated order and details go to ProfitLoss, and its result is returned
            // unchanged.
            return new InventoryService(_WorkContext).ProfitLoss(parameters.Order, parameters.Details);
        }
        #endregion
        #endregion

        #region 会员次卡接口        
        /// <summary>
        /// 延期会员次卡
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson DelayMemberCountCard([FromBody] string param_style)
        {
            this._WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");
            // The deserialized DTO goes to the service with no checks in this method.
            var parameters = JsonConvert.DeserializeObject<DelayMemberCountCardInputDto>(base.Request.Properties["ApiActionParameters"].ToString());
            return new MemberCountCardService(_WorkContext).DelayMemberCountCard(parameters);
        }
        #endregion


        #region 次卡套餐
        /// <summary>
        /// 【商品管理】获取次卡分页列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetGoodsCountComboPage([FromBody] string param_style)
        {
            this._WorkContext = (ChainWorkContext)base.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            var parameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(base.Request.Properties["ApiActionParameters"].ToString());
            string key = string.Empty;
            // The key and IsEnable filters are optional strings passed on unparsed, and absent
            // ones become null. The lowercase keys here ("key", "page", "rows") differ from the
            // capitalized ones in GetGoodsSpecsKeyPage.
            parameters.TryGetValue("key", out key);
            string IsEnable = string.Empty;
            parameters.TryGetValue("IsEnable", out IsEnable);
            string sPage = string.Empty;
            string sRows = string.Empty;
            int iPage = 0;
            int iRows = 0;
            // Defaults and errors follow GetGoodsSpecsKeyPage: page 1, 20 rows, and 990001 or
            // 990002 for non-integer values.
            if (!parameters.TryGetValue("page", out sPage) || string.IsNullOrEmpty(sPage))
                sPage = "1";
            if (!parameters.TryGetValue("rows", out sRows) || string.IsNullOrEmpty(sRows))
                sRows = "20";
            if (!int.TryParse(sPage, out iPage))
                return new ToResultJson(0, "990001");
            if (!int.TryParse(sRows, out iRows))
                return new ToResultJson(0, "990002");
            int total = 0;
            // IsEnable reaches this service as a string, while SetCountComboByIsEnable parses it
            // to an int first.
            var list = new CountComboGoodsService(_WorkContext).GetGoodsCountComboPage(iPage, iRows, out total, key, IsEnable);
            return new ToResultJson(1, "000000", "操作成功", new { total = total, rows = list });
        }
        #endregion
    }
}
