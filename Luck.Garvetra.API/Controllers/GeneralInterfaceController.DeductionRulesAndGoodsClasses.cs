/*
 * Web API actions for deduction rule sets, speed-count and fixed-count consumption orders,
 * stored-value order lists, goods classes and goods details. Every action first reads the
 * ChainWorkContext that an earlier request stage stored under "ApiWorkContext" and saves it into
 * the shared _WorkContext field. Most actions then parse the "ApiActionParameters" string rather
 * than the param_style body argument, which none of them read. Each builds a service with the
 * context and returns a ToResultJson: 1 with "000000" on success, or 0 with an error code. The two
 * consumption actions first check for a running background task and an unactivated member card,
 * and only then hand off to the order or limit services.
 */
using Luck.Server.Application;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.SMS;
using Luck.Garvetra.WindowsService;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Text.RegularExpressions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;

namespace Luck.Garvetra.API.Controllers
{
    /// <summary>
    /// 餐行接口
    /// </summary>
    public partial class GeneralInterfaceController : ApiController
    {
        /// <summary>
        /// 保存抵扣设置方案
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveDeductionRuleSet([FromBody] string param_style)
        {
            // A null context ends the call with 009901 before any service is built; every action
            // in this class repeats this check.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                // The whole parameter string maps onto DeductionRuleSetDto, so malformed JSON
                // throws here and is handled by the catch below.
                var dto = JsonConvert.DeserializeObject<DeductionRuleSetDto>(Request.Properties["ApiActionParameters"].ToString());
                var deductionRuleSetService = new DeductionRuleSetService(_WorkContext);
                // This default is always overwritten by one of the two branches, because Save or
                // Update supplies the real result.
                var resultReturns = new ToResultJson(1, "000000");
                // An empty or whitespace Id means a new rule set and goes to Save; any other Id
                // goes to Update. For example, {"Id":""} creates a set and {"Id":"7"} updates set
                // 7.
                if (string.IsNullOrWhiteSpace(dto.Id))
                {
                    resultReturns = deductionRuleSetService.Save(dto);
                }
                else
                {
                    resultReturns = deductionRuleSetService.Update(dto);
                }

                return resultReturns;
            }
            catch (Exception ex)
            {
                // The log keeps the top-level exception. The rethrown CustomValidException carries
                // only ex.InnerException, so the error code 009901 is what reaches the caller.
                LoggerHelper.Error(ex.Message, ex);
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 删除抵扣设置方案
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson DelDeductionRuleSet([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // The parameters must be a flat JSON object of string values. A missing Id key and an
            // empty Id both return 990003.
            var p = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string id = string.Empty;
            if ((!p.TryGetValue("Id", out id)) || string.IsNullOrEmpty(id))
            {
                return new ToResultJson(0, "990003");
            }

            DeductionRuleSetService DeductionRuleSetService = new DeductionRuleSetService(_WorkContext);

            return DeductionRuleSetService.Delete(id);
        }

        /// <summary>
        /// 抵扣设置方案获取
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetDeductionRuleSet([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // The keys here are lowercase "page" and "rows". The dictionary is case-sensitive, so
            // "Page" would not be found and the default would apply.
            var p = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string page = string.Empty;
            string rows = string.Empty;
            int currPage = 0;
            int pageSize = 0;
            int total = 0;
            // A missing or empty page falls back to 1 and rows to 20. Values that are present but
            // not numeric are rejected below. For example, {"rows":"abc"} keeps page 1 but returns
            // 990002.
            if ((!p.TryGetValue("page", out page)) || string.IsNullOrEmpty(page))
            {
                page = "1";
            }
            if ((!p.TryGetValue("rows", out rows)) || string.IsNullOrEmpty(rows))
            {
                rows = "20";
            }
            if (!int.TryParse(page, out currPage))
            {
                return new ToResultJson(0, "990001");
            }
            if (!int.TryParse(rows, out pageSize))
            {
                return new ToResultJson(0, "990002");
            }
            string shopId = "";
            // When shopId is absent, TryGetValue leaves it null, and that null is passed on to
            // GetByPaged.
            p.TryGetValue("shopId", out shopId);
            DeductionRuleSetService deductionRuleSetService = new DeductionRuleSetService(_WorkContext);
            // GetByPaged fills total through its out parameter, so the response can report the
            // full count next to one page of rows.
            var listBasis = deductionRuleSetService.GetByPaged(currPage, pageSize, shopId, out total);
            return new ToResultJson(1, "000000", "",
                new
                {
                    rows = listBasis,
                    total = total
                });
            
        }

        #region 精算/挂账记录



        /// <summary>
        /// 保存精算/挂账记录 (新)（核心)
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [OrderCheck]//接口合法性验证
        public ToResultJson SaveSpeedCountOrder([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                // While HasTask reports a running data-processing task, consumption is refused
                // with 009901 and nothing is saved.
                var flag = new DoTaskLogService(_WorkContext).HasTask();
                if (flag)
                {
                    return new ToResultJson(0, "009901", "正在进行数据处理，暂停消费");
                }
                var param = Request.Properties["ApiActionParameters"].ToString();
                // With NullValueHandling.Ignore, JSON nulls leave the DTO's default property
                // values in place instead of overwriting them. FixedConsume deserializes without
                // this setting.
                var setting = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                };
                var dto = JsonConvert.DeserializeObject<SpeedCountDto>(param, setting);
                // The member check runs only when a CardID is given. A card that is not found
                // (null memInfo) passes through, and only a card in the NotActivated state is
                // rejected with 009001.
                if (!string.IsNullOrWhiteSpace(dto.CardID))
                {
                    var memInfo = new MemCardService(_WorkContext).GetByCardID(dto.CardID);
                    if (memInfo != null && memInfo.State == (int)MemberState.NotActivated)
                    {
                        return new ToResultJson(0, "009001", "会员未激活");
                    }
                }

                return new OrderLogService(_WorkContext).SaveSpeedCountOrder(dto);
            }
            catch (Exception ex)
            {
                // Unlike the other catch blocks in this class, this one does not log before
                // rethrowing.
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }


        }

        #endregion
        #region 计次计时消费/挂账记录

        /// <summary>
        /// 获取计次计时消费/挂账记录列表
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetFixedCountOrderList()
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // Both list actions use the same service call; this one filters by FixedCountTiming
            // and GetFixedMoneyOrderList filters by FixedMoney.
            var deductFixedList = new OrderLogService(_WorkContext).GetDeductFixedList((int)DeductTypeEnum.FixedCountTiming);
            return new ToResultJson(1, "000000", "操作成功", new
            {
                list = deductFixedList
            });

        }

        /// <summary>
        /// 计次计时消费  (新)（核心)
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [OrderCheck]//接口合法性验证
        public ToResultJson FixedConsume([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                var flag = new DoTaskLogService(_WorkContext).HasTask();
                if (flag)
                {
                    return new ToResultJson(0, "009901", "正在进行数据处理，暂停消费");
                }
                var param = Request.Properties["ApiActionParameters"].ToString();
                var dto = JsonConvert.DeserializeObject<FixedConsumeBillDto>(param);
                if (!string.IsNullOrWhiteSpace(dto.CardID))
                {
                    var memInfo = new MemCardService(_WorkContext).GetByCardID(dto.CardID);
                    if (memInfo != null && memInfo.State == (int)MemberState.NotActivated)
                    {
                        return new ToResultJson(0, "009001", "会员未激活");
                    }
                }
                string memberId = "";
                // The member Id is resolved through the out parameter and starts as an empty
                // string. The call runs even when CardID is empty, and its return value is not
                // read.
                new OrderLogService(_WorkContext).ConsumeOrderCheckMemberByCardID(dto.CardID, out memberId);
                #region 册消费处理
                // The string "FixedConsume" tells the limit service which consumption path is
                // calling. Its data is cast to ToResultJson, so any other type throws
                // InvalidCastException, which the catch turns into 009901.
                var data = new MemberConsumeLimitService(_WorkContext).MemberConsumeLimit(memberId, dto, "FixedConsume").data;
                return (ToResultJson)data;
                #endregion
            }
            catch (Exception ex)
            {
                LoggerHelper.Error(ex.Message, ex);
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        #endregion
        #region 储值消费/挂账记录

        /// <summary>
        /// 获取储值消费/挂账记录列表
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetFixedMoneyOrderList()
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var deductFixedList = new OrderLogService(_WorkContext).GetDeductFixedList((int)DeductTypeEnum.FixedMoney);
            return new ToResultJson(1, "000000", "操作成功", new
            {
                list = deductFixedList
            });
        }
        #endregion

        /// <summary>
        /// 获取商品类目列表
        /// </summary>
        [HttpPost]
        public ToResultJson GetGoodsClassList([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                var parameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                string parentID = string.Empty;
                parameters.TryGetValue("ParentID", out parentID);
                // All classes are loaded once and filtered in memory. Both branches below keep
                // only shelved classes (IsShelf == 1), ordered by Sort and then CreateTime, newest
                // first.
                var goodsClassDb = new GoodsClassService(_WorkContext).GetAll(false);
                List<GoodsClass> goodsClass = new List<GoodsClass>();
                // With a ParentID, only the direct children of that class are returned.
                if (!string.IsNullOrWhiteSpace(parentID))
                {
                    goodsClass = goodsClassDb
                        .Where(p => p.ParentID == parentID && p.IsShelf == 1)
                        .OrderByDescending(x => x.Sort).ThenByDescending(x => x.CreateTime).ToList();
                }
                else
                {
                    // Top-level classes are those with ParentID "0". The loop below flattens two
                    // levels so that each top-level class is followed at once by its children. For
                    // example, with A (Sort 2) whose child is a1, and B (Sort 1), the result is A,
                    // a1, B. Deeper descendants are not included.
                    var firstClass = goodsClassDb
                        .Where(x => x.ParentID == "0" && x.IsShelf == 1)
                        .ToList()
                        .OrderByDescending(x => x.Sort).ThenByDescending(x => x.CreateTime)
                        .ToList();

                    if (firstClass != null && firstClass.Count > 0)
                    {
                        foreach (var item in firstClass)
                        {
                            goodsClass.Add(item);
                            goodsClass.AddRange(goodsClassDb
                                .Where(p => p.ParentID == item.Id && p.IsShelf == 1)
                                .OrderByDescending(x => x.Sort).ThenByDescending(x => x.CreateTime)
                                .ToList());

                        }
                    }

                }

                // Only Id, ClassName, ParentID and ParentList are sent to the client.
                var list = goodsClass.Select(p => new
                {
                    Id = p.Id,
                    ClassName = p.ClassName,
                    ParentID = p.ParentID,
                    ParentList = p.ParentList,
                });

                var exist = new ComboGoodsService(_WorkContext).isExist();

                // extend.isExist is 1 when ComboGoodsService.isExist returns true and 0 otherwise.
                return new ToResultJson(1, "000000", "操作成功", list) { extend = new { isExist = exist ? 1 : 0 } };
            }
            catch
            {
                // Any failure above, including a bad parameter string, returns 009901 without
                // logging.
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// 保存商品类目
        /// </summary>
        [HttpPost]
        public ToResultJson SaveGoodsClassData([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                var param = Request.Properties["ApiActionParameters"].ToString();
                GoodsClassDto entity = JsonConvert.DeserializeObject<GoodsClassDto>(param);

                // A JSON literal null deserializes to a null entity, which is refused here before
                // ClassName is read.
                if (entity == null)
                {
                    return new ToResultJson(0, "009901");
                }

                // ClassName must be one or more letters, digits, underscores or CJK ideographs in
                // U+4E00–U+9FFF. "Drinks_2" passes, but "Hot Drinks" fails on the space and
                // returns 009904. A null ClassName makes IsMatch throw, which the catch turns into
                // 009901.
                Regex regex = new Regex(@"^[a-zA-Z0-9_\u4e00-\u9fff]+$");
                if (!regex.IsMatch(entity.ClassName))
                {
                    return new ToResultJson(0, "009904", "商品名称必须是字母,数字,汉字,下划线");
                }
                // As with rule sets, an empty Id creates the class and any other Id updates it.
                if (string.IsNullOrEmpty(entity.Id))
                {
                    return new GoodsClassService(_WorkContext).Create(entity);
                }
                else
                {
                    return new GoodsClassService(_WorkContext).Update(entity);
                }
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// 删除商品类目
        /// </summary>
        [HttpPost]
        public ToResultJson DeleteGoodsClass([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var p = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string id = string.Empty;
            // Same Id rule as DelDeductionRuleSet: a missing or empty Id returns 990003 before the
            // service is called.
            if ((!p.TryGetValue("Id", out id)) || string.IsNullOrEmpty(id))
            {
                return new ToResultJson(0, "990003");
            }
            return new GoodsClassService(_WorkContext).Delete(id);

        }

        /// <summary>
        /// 绑定上级商品类目列表
        /// </summary>
        [HttpPost]
        public ToResultJson BindSelParentGoodsClassList([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // No request parameters are read; the service builds the whole list from the context.
            var list = new GoodsClassService(_WorkContext).BindSelParentGoodsClassList();
            return new ToResultJson(1, "000000", "", list);
        }

        /// <summary>
        /// 获取商品信息
        /// </summary>
        [HttpPost]
        public ToResultJson GetGoodsByID([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var p = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string id = string.Empty;
            string editionType = string.Empty;
            if ((!p.TryGetValue("Id", out id)) || string.IsNullOrEmpty(id))
            {
                return new ToResultJson(0, "990003");
            }
            // A missing or empty EditionType falls back to the NormalEdition value as its integer
            // string.
            if ((!p.TryGetValue("EditionType", out editionType)) || string.IsNullOrEmpty(editionType))
            {
                editionType = ((int)EditionTypeEnum.NormalEdition).ToString();
            }
            var dto = new GoodsInfoService(_WorkContext).GetGoodsID(id, true, editionType);
            return new ToResultJson(1, "000000", "操作成功", dto);
        }

        /// <summary>
        /// 获取分页商品信息列表
        /// </summary>
        [HttpPost]
        public ToResultJson GetGoodsListPage([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var p = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string key = string.Empty;
            string isShowShelf = string.Empty;
            int showShelf = 1;
            // showShelf starts at 1 only for the case where the key is absent. If the key is
            // present but not numeric, int.TryParse sets showShelf to 0. So {"IsShowShelf":""}
            // yields 0, not 1.
            if (p.TryGetValue("IsShowShelf", out isShowShelf))
            {
                int.TryParse(isShowShelf, out showShelf);
            }

            string IsShowTimeGoods = "0";
            // When the key is absent, TryGetValue sets the variable to null, so the whitespace
            // check below is what restores "0".
            p.TryGetValue("IsShowTimeGoods", out IsShowTimeGoods);
            if (string.IsNullOrWhiteSpace(IsShowTimeGoods))
            {
                IsShowTimeGoods = "0";
            }

            string SortFiled = string.Empty;
            // SortFiled stays null when the key is absent and is passed on as null.
            p.TryGetValue("SortFiled", out SortFiled);

            string page = string.Empty;
            string rows = string.Empty;
            int currPage = 0;
            int pageSize = 0;
            // Unlike GetDeductionRuleSet, the keys here are capitalized "Page" and "Rows".
            // Defaults and error codes otherwise work the same: 1 and 20, then 990001 or 990002
            // for non-numeric values.
            if ((!p.TryGetValue("Page", out page)) || string.IsNullOrEmpty(page))
            {
                page = "1";
            }
            if ((!p.TryGetValue("Rows", out rows)) || string.IsNullOrEmpty(rows))
            {
                rows = "20";
            }
            if (!int.TryParse(page, out currPage))
            {
                return new ToResultJson(0, "990001");
            }
            if (!int.TryParse(rows, out pageSize))
            {
                return new ToResultJson(0, "990002");
            }
            // Key is the search text and is null when the key is absent.
            p.TryGetValue("Key", out key);
            int total = 0;
            // IsShowTimeGoods is converted with Convert.ToInt32, and this action has no try/catch.
            // A non-numeric value such as "yes" therefore throws FormatException out of the action
            // rather than returning an error code.
            var listshow = new GoodsInfoService(_WorkContext).GetGoodsListPage(currPage, pageSize, out total, key, SortFiled, showShelf, Convert.ToInt32(IsShowTimeGoods));
            return new ToResultJson(1, "000000", "操作成功", new
            {
                total = total,
                rows = listshow
            });
        }
        /// <summary>
        /// 获取规格信息
        /// </summary>
        [HttpPost]
        public ToResultJson GetGoodsSpecsInfo([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var param = Request.Properties["ApiActionParameters"].ToString();
            GoodsSpecsInfoAPIInputDto dto = null;
            try
            {
                // A deserialization failure returns 009901 instead of throwing, because the catch
                // covers only this call.
                dto = JsonConvert.DeserializeObject<GoodsSpecsInfoAPIInputDto>(param);
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
            Luck.Common.Extensions.DictionaryExtension.ConvertToDic(dto);
            // The JSON literal null produces a null dto, which is refused with 009901.
            if (dto == null)
            {
                return new ToResultJson(0, "009901");
            }

            return new GoodsInfoService(_WorkContext).GetGoodsSpecsInfo(dto);
        }
        /// <summary>
        /// 获取规格信息【新】
        /// </summary>
        [HttpPost]
        public ToResultJson GetGoodsSpecsInfoNew([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var param = Request.Properties["ApiActionParameters"].ToString();
            GoodsSpecsInfoAPIInputNewDto dto = null;
            try
            {
                dto = JsonConvert.DeserializeObject<GoodsSpecsInfoAPIInputNewDto>(param);
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
            if (dto == null)
            {
                return new ToResultJson(0, "009901");
            }

            // The service builds the full ToResultJson, including its own status and code, and the
            // action returns it unchanged.
            return new GoodsInfoService(_WorkContext).GetGoodsSpecsInfoNew(dto);
        }
        /// <summary>
        /// 改口方法【新】
        /// </summary>
        [HttpPost]
        public ToResultJson NewGetGoodsSpecsInfo([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var param = Request.Properties["ApiActionParameters"].ToString();
            GoodsSpecsInfoAPIInputNewDto dto = null;
            try
            {
                dto = JsonConvert.DeserializeObject<GoodsSpecsInfoAPIInputNewDto>(param);
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
            if (dto == null)
            {
                return new ToResultJson(0, "009901");
            }
            // This action takes the same input as GetGoodsSpecsInfoNew but calls
            // GetGoodsSpecesInfo. It wraps whatever that call returns as the data of a success
            // result with an empty message.
            return new ToResultJson(
                1
                , "000000"
                , ""
                , new GoodsInfoService(_WorkContext).GetGoodsSpecesInfo(dto));
        }
    }
}
